/*
 * Reads localized text from an XML resource file named after the assembly, in a folder under the
 * application base directory named for the culture's two-letter language code. The indexers look
 * up one entry by name, and the second one formats it with the culture. Enumeration yields every
 * usable entry. Each call reopens and reparses the file.
 */
using System.Collections.Immutable;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Primitives;

namespace ixraren.libs.localization.module.impl;

internal class ResourceStringLocalizer<T> : IStringLocalizer<T> {
    public CultureInfo Culture  {
        get;
    }

    public string Asm  {
        get;
    }

    public LocalizedString this[string name] => new(name, get(name));

    /// <summary>
    /// The arguments are applied to the resource text using the localizer's culture.
    /// </summary>
    public LocalizedString this[string name, params object[] arguments] => new(name, string.Format(Culture, get(name), arguments));

    public ResourceStringLocalizer(string asmName, CultureInfo culture) {
        Culture = culture;
        Asm     = asmName;
    }

    public IEnumerable<LocalizedString> GetAllStrings(bool includeParentCultures) {
        // Because this method is an iterator, the file is opened only when enumeration starts, and
        // it is closed when enumeration ends or is disposed.
        using var fileHandle = getFile($"{Asm}.resx")
            .OpenRead();

        using var reader = XmlReader.Create(fileHandle);
        var       rootEl = XElement.Load(reader);
        if (rootEl == null)
            yield break;

        var ns = new XmlNamespaceManager(reader.NameTable);
        ns.AddNamespace("at", "http://www.w3.org/XML/1998/namespace");

        var data = rootEl.XPathSelectElements("//data", ns)
            .Select(x => (Name: x.Attribute("name")
                              ?.Value, 
                 Value: x.Element("value")
                     ?.Value));
        if (data is null || !data.Any()) yield break;
        foreach (var item in data) {
            // Entries with no name attribute or no value child element are skipped rather than
            // yielded.
            if (item.Name == null || item.Value == null)
                continue;
            yield return new LocalizedString(item.Name, item.Value);
        }
    }
    
    private string get(string name) {
        using var fileHandle = getFile($"{Asm}.resx")
            .OpenRead();

        using var reader = XmlReader.Create(fileHandle);
        
        var rootEl = XElement.Load(reader);
        if (rootEl == null)
            return "";

        var ns = new XmlNamespaceManager(reader.NameTable);
        ns.AddNamespace("at", "http://www.w3.org/XML/1998/namespace");

        // When several entries share a name, the first one that has a value element wins; a name
        // with no match gives an empty string.
        var data = rootEl.XPathSelectElements("//data", ns)
            .Where(x => x.Attribute("name")?.Value == name)
            .Select(x => x.Element("value"))
            .FirstOrDefault(x => x != null);
        if (data == null)
            return "";
        return data.Value;
    }

    private FileInfo getFile(string name) {
        // For example, culture en-US and assembly App resolve to the en folder under the base
        // directory and the file App.resx, so every region of a language shares one folder.
        var path = new DirectoryInfo(Path.Combine(AppContext.BaseDirectory, Culture.TwoLetterISOLanguageName));
        var real = path.GetFiles()
            .Where(x => x.Extension == ".resx")
            .FirstOrDefault(x => x.Name == name);
        if (real == null)
            throw new IOException("File isn't found");
        return real;
    }
}
