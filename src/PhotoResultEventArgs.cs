/*
 * Carries a camera outcome: the parameterless constructor marks failure and leaves Image null,
 * while the other marks success and keeps the given image bytes.
 */
using System;

namespace EcoLabelIntern
{
    public class PhotoResultEventArgs : EventArgs
    {
        #region Constructor
        public PhotoResultEventArgs()
        {
            Success = false;
        }

        public PhotoResultEventArgs(byte[] image, int width, int height)
        {
            Success = true;
            Image = image;
        }
        #endregion
        #region Properties
        public byte[] Image { get; private set; }
        public bool Success { get; private set; }
        #endregion
    }
}
