// Stand-in for the Pingo DB cache manager (Brivalin.Pingo.Utils.Managers) and the ADB choices server
// (Ats.Pingo.Common): tables read from data files beside the program, in the table file format of
// QueryService.cs (<ROWS><ROW><FIELD>value</FIELD>...</ROW>...</ROWS>), answered as ATSFeedMessages.
//   DBCacheManager.Instance.GetCacheDate(CacheTables.Global) reads "dbcache_global.xml"
//     (rows with SHORTNAME: the user's folders for the branch rule).
//   ADBChoicesServer.Select(name) reads "adbchoices_<name>.xml" (rows with ITEMDISPLAYNAME, INTERNALVALUE).
// The message has header Code "0000" and one component per row; when the file is missing it has
// header Code "0001" and no component.
using Ats.Message;
using Brivalin.MainStation;

namespace Brivalin.Pingo.Utils.Managers
{
    public enum CacheTables
    {
        Global
    }

    public class DBCacheManager
    {
        public static DBCacheManager Instance { get; } = new DBCacheManager();

        public ATSFeedMessage GetCacheDate(CacheTables table)
        {
            return FileMessage.Load("dbcache_" + table.ToString().ToLowerInvariant() + ".xml");
        }
    }

    internal static class FileMessage
    {
        internal static ATSFeedMessage Load(string fileName)
        {
            ATSFeedMessage msg = new ATSFeedMessage();
            TableFile table = TableFile.Read(fileName);
            if (table == null)
            {
                msg.SetHeaderField("Code", "0001");
                msg.SetHeaderField("Message", "no data file " + fileName);
                return msg;
            }
            msg.SetHeaderField("Code", "0000");
            TableFile.AddComponents(msg, table.Rows);
            return msg;
        }
    }
}

namespace Ats.Pingo.Common
{
    public static class ADBChoicesServer
    {
        public static ATSFeedMessage Select(string name)
        {
            return Brivalin.Pingo.Utils.Managers.FileMessage.Load("adbchoices_" + name + ".xml");
        }
    }
}
