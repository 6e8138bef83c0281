/*
 * Pairs a row index with an update time stored as a long, plus a flag marking an update that came
 * from the message queue. The two-argument constructor leaves that flag false.
 */
namespace Brivalin.Pingo.Utils.UI.Matrix.Handler {
    public class TempRowUpdate {
        public bool IsMQMsg {
            get { return isMQMsg; }
            set { isMQMsg = value; }
        }
        private int rowIndex;
        public int RowIndex {
            get { return rowIndex; }
            set { rowIndex = value; }
        }
        private long updateTime;
        public long UpdateTime {
            get { return updateTime; }
            set { updateTime = value; }
        }
        private bool isMQMsg = false;
        public TempRowUpdate (int h, long t) {
            rowIndex = h;
            updateTime = t;
            isMQMsg = false;
        }
        public TempRowUpdate (int h, long t, bool isMQMsg) {
            rowIndex = h;
            updateTime = t;
            IsMQMsg = isMQMsg;
        }
    }
}
