/*
 * Holds one image point: integer x and y coordinates plus a single data byte, each freely settable
 * with no range check.
 */
namespace GarroDex.Net
{
    class VelnonorImagePointImplementer : GarroDex.Interfaces.IVelnonorImagePoint
    {

        private int x;
        private int y;
        private byte data_point;


        internal VelnonorImagePointImplementer()
        {
            x = 0;
            y = 0;
            // The data byte starts at 0x30, not 0, while both coordinates start at 0.
            data_point = (byte)0x30;
        }

        public virtual int X
        {
            get
            {
                return x;
            }
            set
            {
                x = value;
            }
        }

        public virtual int Y
        {
            get
            {
                return y;
            }
            set
            {
                y = value;
            }
        }

        public virtual byte ImageData
        {
            get
            {
                return data_point;
            }
            set
            {
                data_point = value;
            }
        }
    }
}
