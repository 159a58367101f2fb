using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Com.CalvaZa.RemotePayment.ManualExportPlugin
{
    /// <summary>
    /// Holds one image for each command index (0..2). The art is missing: the images are blank
    /// 16x16 placeholders.
    /// </summary>
    public class IconHolder : Component
    {
        private IContainer components;
        public ImageList imageList;

        public IconHolder()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.imageList = new System.Windows.Forms.ImageList(this.components);
            this.imageList.ImageSize = new System.Drawing.Size(16, 16);
            this.imageList.Images.Add(new Bitmap(16, 16));
            this.imageList.Images.Add(new Bitmap(16, 16));
            this.imageList.Images.Add(new Bitmap(16, 16));
        }
    }
}
