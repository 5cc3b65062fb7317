/*
 * Relays camera outcomes to subscribers: SetPhotoResult raises OnPhotoResult with a successful
 * result, Cancel raises it with an unsuccessful one, and GoBack raises OnBackButton; with no
 * subscriber attached, each call does nothing.
 */
using Xamarin.Forms;

namespace EcoLabelIntern
{
    public class CameraPage : ContentPage
    {
        public delegate void PhotoResultEventHandler(PhotoResultEventArgs result);
        public event PhotoResultEventHandler OnPhotoResult;

        public delegate void ButtonPressEventHandler();
        public event ButtonPressEventHandler OnBackButton;

        public void SetPhotoResult(byte[] image, int width = -1, int height = -1)
        {
            OnPhotoResult?.Invoke(new PhotoResultEventArgs(image, width, height));
        }

        public void Cancel()
        {
            OnPhotoResult?.Invoke(new PhotoResultEventArgs());
        }

        public void GoBack()
        {
            OnBackButton?.Invoke();
        }
    }
}
