// Stand-in for the Flash player ActiveX control (AxShockwaveFlashObjects.AxShockwaveFlash), not served here: a plain
// stand-in (renderer). A Windows Forms control, as the WindowsFormsHost that holds it needs, that shows which movie
// it plays and whether it was stopped instead of playing it.
using System.Windows.Forms;

namespace AxShockwaveFlashObjects
{
    public class AxShockwaveFlash : Label
    {
        private string movie;

        public AxShockwaveFlash()
        {
            TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
        }

        /// <summary>
        /// The movie's path or address; setting it starts playing it.
        /// </summary>
        public string Movie
        {
            get { return movie; }
            set
            {
                movie = value;
                Text = "▶ " + value;
            }
        }

        public void Stop()
        {
            Text = "■ " + movie;
        }
    }
}
