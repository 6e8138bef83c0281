/*
 * Holds one buffered message for a topic, either as a list of Hashtable rows or as a string.
 * IsTable records which form the constructor received, and IsMQMsg marks a message from the
 * message queue.
 */
using System.Collections;
using System.Collections.Generic;

namespace Brivalin.Pingo.Utils.UI.Matrix.Handler {
    public class TempMsg {
        public bool IsMQMsg {
            get { return isMQMsg; }
            set { isMQMsg = value; }
        }
        /// <summary>
        /// IsTable has no setter. Assigning MsgListTable or MsgString later does not change it.
        /// </summary>
        public bool IsTable {
            get { return isTable; }
        }
        private string topic;
        public string Topic {
            get { return topic; }
            set { topic = value; }
        }
        private List<Hashtable> msgListTable;
        public List<Hashtable> MsgListTable {
            get { return msgListTable; }
            set { msgListTable = value; }
        }
        private string msgString;
        public string MsgString {
            get { return msgString; }
            set { msgString = value; }
        }
        private bool isMQMsg = false;
        private bool isTable = false;
        /// <summary>
        /// The two-argument constructors set IsMQMsg to false, and the three-argument ones take it
        /// as given.
        /// </summary>
        public TempMsg (string t, List<Hashtable> m) {
            topic = t;
            msgListTable = m;
            isMQMsg = false;
            isTable = true;
        }
        public TempMsg (string t, string m){
            topic = t;
            msgString = m;
            isMQMsg = false;
            isTable = false;
        }
        public TempMsg (string t, string m, bool isMQMsg) {
            topic = t;
            msgString = m;
            this.isMQMsg = isMQMsg;
            isTable = false;
        }
        public TempMsg (string t, List<Hashtable> m, bool isMQMsg) {
            this.topic = t;
            this.msgListTable = m;
            this.isMQMsg = isMQMsg;
            this.isTable = true;
        }
    }
}
