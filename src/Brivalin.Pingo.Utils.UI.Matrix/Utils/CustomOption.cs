/*
 * Abstract extension point whose virtual members do nothing, return null or return their input
 * unchanged by default; subclasses override the parts they need.
 */
using DevExpress.Utils;
using DevExpress.XtraBars;

namespace Brivalin.Pingo.Utils.UI.Matrix.Utils
{
    public abstract class CustomOption
    {
        public virtual void RegistorOperation() { 
        }

        public virtual BarItem []CustomBarItems{
            get { return null; }
        }

        public virtual Images Icons
        {
            get { return null; }
        }

        protected IMatrix matrix;

        public virtual IMatrix Matrix {
            get { return matrix; }
            // The setter writes only while matrix is null: the first non-null assignment sticks
            // and later ones are ignored, unless a subclass overrides it.
            set {
                if (matrix == null)
                {
                    matrix = value;
                }
            }
        }

        public virtual string CustomTopicFilter(string originTopic) {
            return originTopic;
        }

        public virtual void Dispose()
        {
        }
    }
}
