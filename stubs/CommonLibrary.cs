// Stand-in for the common library that can't be had here: only the members the program calls,
// with a transaction session that holds nothing and an XML helper that really deserializes.
namespace Vortal.CommonLibrary.Entities
{
    using System;

    public class ApplicationInfo
    {
        public string ClientApplicationName { get; set; }
        public DateTime ClientApplicationDateTime { get; set; }
    }

    public class SessionInfo
    {
        public string ResponsibleUser { get; set; }
        public string LoggedCompanyCode { get; set; }
        public string CultureCode { get; set; }
    }
}

namespace Vortal.CommonLibrary.BusinessTransactions
{
    using System;
    using Vortal.CommonLibrary.Entities;

    public class ProcessInfo
    {
    }

    // Plain stand-in for the framework's transaction session: nothing is opened, so nothing is released.
    public class BusinessTransaction : IDisposable
    {
        public BusinessTransaction(string name, ApplicationInfo applicationInfo, SessionInfo sessionInfo, ProcessInfo processInfo, bool isTransactional)
        {
        }

        public void Dispose()
        {
        }
    }
}

namespace Vortal.CommonLibrary.Common
{
    using System.IO;
    using System.Reflection;
    using System.Xml.Serialization;

    public static class CommonSettings
    {
        public static string ApplicationName
        {
            get { return Assembly.GetEntryAssembly().GetName().Name; }
        }
    }

    public static class XmlExtensions
    {
        public static T DeserializeFromXml<T>(this string xml)
        {
            using (StringReader reader = new StringReader(xml))
            {
                return (T)SerializerOf<T>.Instance.Deserialize(reader);
            }
        }

        // Built once per type: a serializer with its own root is not cached by the framework and
        // would generate a new assembly for every line. The export names each element with its
        // type's full name, so the root is expected under it.
        private static class SerializerOf<T>
        {
            public static readonly XmlSerializer Instance = new XmlSerializer(typeof(T), new XmlRootAttribute(typeof(T).FullName));
        }
    }
}
