namespace Brivalin.Pingo.Utils.UI.Matrix.Handler {
    public class TempRowUpdate {
        public bool IsMQMsg {
            get { return isMQMsg; }
            set { isMQMsg = value; }
        }
        private int rowHandler;
        public int RowHandler {
            get { return rowHandler; }
            set { rowHandler = value; }
        }
        private long updateTime;
        public long UpdateTime {
            get { return updateTime; }
            set { updateTime = value; }
        }
        private bool isMQMsg = false;
        public TempRowUpdate (int h, long t) {
            rowHandler = h;
            updateTime = t;
            isMQMsg = false;
        }
        public TempRowUpdate (int h, long t, bool isMQMsg) {
            rowHandler = h;
            updateTime = t;
            IsMQMsg = isMQMsg;
        }
    }
}
