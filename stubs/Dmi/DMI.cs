// Stand-in for the iTin DMI reader (not served here): it answers the one property this project asks
// for, the system UUID, from Linux's firmware table (/sys/class/dmi/id/product_uuid), or, on a
// machine without one, from the system's machine id (/etc/machine-id).
using System.IO;

namespace iTin.Hardware.Specification
{
    public class DMI
    {
        private DMI()
        {
        }

        public static DMI CreateInstance() => new DMI();

        public Dmi.DmiStructureCollection Structures { get; } = new Dmi.DmiStructureCollection();
    }
}

namespace iTin.Hardware.Specification.Dmi
{
    public class DmiStructureCollection
    {
        /// <summary>
        /// The real reader decodes the SMBIOS tables; this one reads text files, falling back to
        /// the machine id.
        /// </summary>
        private static readonly string[] UuidSources = { "/sys/class/dmi/id/product_uuid", "/etc/machine-id" };

        public QueryPropertyResult GetProperty(Property.PropertyKey key)
        {
            if (key != Property.DmiProperty.System.UUID)
            {
                return new QueryPropertyResult(false, null);
            }
            foreach (var source in UuidSources)
            {
                try
                {
                    var text = File.ReadAllText(source).Trim();
                    if (text.Length > 0)
                    {
                        return new QueryPropertyResult(true, text);
                    }
                }
                catch (IOException)
                {
                }
                catch (System.UnauthorizedAccessException)
                {
                }
            }
            return new QueryPropertyResult(false, null);
        }
    }

    public class QueryPropertyResult
    {
        public QueryPropertyResult(bool success, object value)
        {
            Success = success;
            Result = new PropertyItem { Value = value };
        }

        public bool Success { get; }

        public PropertyItem Result { get; }
    }

    public class PropertyItem
    {
        public object Value { get; set; }
    }
}

namespace iTin.Hardware.Specification.Dmi.Property
{
    public sealed class PropertyKey
    {
    }

    public static class DmiProperty
    {
        public static class System
        {
            public static readonly PropertyKey UUID = new PropertyKey();
        }
    }
}
