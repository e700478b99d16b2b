using System;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace AldeLor.UI
{
    /// <summary>
    /// The AldeLor icon that the module places on each hub display for quick access.
    /// </summary>
    public class AldeLorQuickAccessLauncher : Button
    {
        /// <summary>
        /// Raised when the launcher is pressed.
        /// </summary>
        public event EventHandler Clicked;

        /// <summary>
        /// Creates the launcher with the module image.
        /// </summary>
        public AldeLorQuickAccessLauncher()
        {
            var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("AldeLor.images.ic_AldeLor_blue_200.png");
            Content = new Image { Source = BitmapFrame.Create(stream) };
            ToolTip = "AldeLor";
        }

        /// <inheritdoc />
        protected override void OnClick()
        {
            base.OnClick();
            Clicked?.Invoke(this, EventArgs.Empty);
        }
    }
}
