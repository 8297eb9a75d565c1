/*
 * Builds a LayoutParams through set-only properties, suited to an object initializer, and converts
 * implicitly to it. Each setter writes one or two keys through LayoutParamsUtils into the one
 * params object it holds.
 */
using Widgets.Core;

namespace Widgets.Ext {
    public class LayoutOpt {
        private LayoutParams _lp = new LayoutParams();

        public float Width {
            set => LayoutParamsUtils.WithWidth(_lp, value);
        }

        public float Height {
            set => LayoutParamsUtils.WithHeight(_lp, value);
        }

        public (float width, float height) Size {
            set => LayoutParamsUtils.WithSize(_lp, value.width, value.height);
        }

        public float Top {
            set => LayoutParamsUtils.WithTop(_lp, value);
        }

        public float Bottom {
            set => LayoutParamsUtils.WithBottom(_lp, value);
        }

        public float TopBottom {
            // Writes the same value to top and bottom, passing WithTop's result on to WithBottom.
            set => LayoutParamsUtils.WithBottom(LayoutParamsUtils.WithTop(_lp, value), value);
        }

        public float Left {
            set => LayoutParamsUtils.WithLeft(_lp, value);
        }

        public float Right {
            set => LayoutParamsUtils.WithRight(_lp, value);
        }

        public float LeftRight {
            set => LayoutParamsUtils.WithRight(LayoutParamsUtils.WithLeft(_lp, value), value);
        }

        public int Order {
            set => LayoutParamsUtils.WithOrder(_lp, value);
        }

        /// <summary>
        /// Returns the held params with every key written by the setters so far.
        /// </summary>
        public static implicit operator LayoutParams(LayoutOpt self)
            => self._lp;
    }
}
