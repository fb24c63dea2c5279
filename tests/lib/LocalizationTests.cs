/*
 * Writes minimal resx files for fr and de into the test output folder and registers localization
 * with a stdin configuration whose culture entry is fr-FR. It then checks a found key, a missing
 * key, and a culture changed after the first lookups.
 */
using ixraren.boilerplate.common.module;
using ixraren.boilerplate.common.module.hidden;
using ixraren.boilerplate.common.module.hidden.types;
using ixraren.libs.localization.module;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Localization;
using Xunit;

namespace Tests.Lib;

public class LocalizationTests
{
    [Fact]
    public void Localizer_ReadsTheCulturesResx()
    {
        foreach (var (language, hello) in new[] { ("fr", "Bonjour"), ("de", "Hallo") })
        {
            var dir = Directory.CreateDirectory(Path.Combine(AppContext.BaseDirectory, language));
            // Each language folder gets one file with a single Hello entry, and the test expects
            // fr-FR and de-DE to find them.
            File.WriteAllText(Path.Combine(dir.FullName, "Tests.resx"),
                $"<root><data name=\"Hello\" xml:space=\"preserve\"><value>{hello}</value></data></root>");
        }
        // as the program's InitConfig does: the stdin settings are the IIxrarenConfiguration
        var settings = new StdInConfiguration { ["culture"] = new ValueObject { Key = "culture", Value = "fr-FR" } };
        var config = new ConfigurationBuilder().Build();
        var services = new ServiceCollection().AddSingleton<IIxrarenConfiguration>(settings);
        services.AddIxrarenBoilerPlate(config).AddIxrarenLocalization(config);
        var provider = services.BuildServiceProvider();
        var localizer = provider.GetRequiredService<IStringLocalizer<LocalizationTests>>();

        Assert.Equal(("Bonjour", false), (localizer["Hello"].Value, localizer["Hello"].ResourceNotFound));
        // A missing key is expected to give an empty value with ResourceNotFound set, not the key
        // text.
        Assert.Equal(("", true), (localizer["Nope"].Value, localizer["Nope"].ResourceNotFound));

        // A culture set later reads its own file, not the strings cached for the first one.
        settings["culture"] = new ValueObject { Key = "culture", Value = "de-DE" };
        Assert.Equal("Hallo", provider.GetRequiredService<IStringLocalizer<LocalizationTests>>()["Hello"].Value);
    }
}
