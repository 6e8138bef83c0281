/*
 * Lazily created singleton that exposes a static list of folder short names; every GetInstance
 * call reloads the list from the Global cache table before returning.
 */
using System;
using System.Collections.Generic;
using Brivalin.Pingo.Utils.Managers;
using Ats.Message;

namespace Brivalin.Pingo.Utils.UI.Matrix.Utils
{
    public class FolderUtils
    {
        static List<string> folders = new List<string>();
        static FolderUtils instance = null;
        static object obj = new object();
        public static FolderUtils GetInstance()
        {
           
            // Double-checked lock, so concurrent first calls create only one instance; the reload
            // below runs outside the lock on every call.
            if (instance == null) {
                lock (obj) {
                    if (instance == null)
                        instance = new FolderUtils();
                }
                
            }
            InitFolders();
            return instance;
        }

        private static void InitFolders() {
            ATSFeedMessage msg = DBCacheManager.Instance.GetCacheDate(CacheTables.Global)as ATSFeedMessage;
            List<string> list = new List<string>();
            // Components are read only when the header Code equals "0000"; otherwise folders
            // becomes an empty list.
            if (msg.GetHeaderField("Code").GetFieldValue().Equals("0000") ) {
                
                while (msg.NextComponent()!=null)
                {
                    String name = "";
                    IField field = null;
                    while((field = msg.Next()) != null){
                        switch(field.GetFieldName()){
                            // Of each component's fields, only non-empty SHORTNAME values are
                            // kept.
                            case "SHORTNAME":
                                name = field.GetFieldValue();
                                if (!String.IsNullOrEmpty(name))
                                    list.Add(name);
                                break;
                        }
                    }
                }
            }
            // The list is replaced, not cleared, so a list returned earlier by GetFolders keeps
            // its old contents.
            folders = list;
        }

        public System.Collections.Generic.List<String> GetFolders()
        {
            return folders;
        }

    }
}
