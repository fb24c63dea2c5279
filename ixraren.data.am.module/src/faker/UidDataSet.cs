/*
 * A Bogus data set for unit identifiers, and the Uid extension keeps one instance per Faker
 * through ContextHelper.
 */
using Bogus;
using Bogus.Premium;

namespace ixraren.data.am.module.faker
{
    internal class UidDataSet : DataSet
    {
        public string RandomUid()
        {
            // Joins 2 to 5 short ids with '/'; for example, 3 gives "<32 hex>.0/<32 hex>.1/<32
            // hex>.0".
            var parts = Enumerable.Range(1, Random.Number(2, 5)).Select(x => ShortUid());
            return string.Join('/', parts);
        }

        internal string ShortUid()
        {
            // This uses Guid.NewGuid, so these 32 hex digits do not follow the Faker's seed.
            var address = System.Guid.NewGuid().ToString().Replace("-", string.Empty);
            var controller = Random.Number(0, 1);

            return $"{address}.{controller}";
        }

        internal string RandomGuid()
        {
            return System.Guid.NewGuid().ToString().Replace("-", string.Empty);
        }
    }

    internal static class UidExtensions
    {
        public static UidDataSet Uid(this Faker faker)
        {
            return Bogus.Premium.ContextHelper.GetOrSet(faker, () => new UidDataSet());
        }
    }
}
