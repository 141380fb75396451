using System.Drawing;
using System.Windows.Forms;

/*======================================================================================
 * MODULE     : versionInfo\VersionInfoControl.cs
 * DESCRIPTION: The Options page of a report pack's version information.
 *======================================================================================*/

namespace versionInfo
{
    /// <summary>
    /// Shows the pack's name, its installed build and the newest build found.
    /// </summary>
    public class VersionInfoControl : UserControl
    {
        private Label m_lblProduct = new Label();
        private Label m_lblInstalled = new Label();
        private Label m_lblNewest = new Label();

        public VersionInfoControl()
        {
            m_lblProduct.Font = new Font(Font, FontStyle.Bold);
            m_lblProduct.SetBounds(12, 12, 400, 20);
            m_lblInstalled.SetBounds(12, 40, 400, 20);
            m_lblNewest.SetBounds(12, 64, 400, 20);
            Controls.Add(m_lblProduct);
            Controls.Add(m_lblInstalled);
            Controls.Add(m_lblNewest);
        }

        public void SetText(string sProduct, string sInstalled, string sNewest)
        {
            m_lblProduct.Text = sProduct;
            m_lblInstalled.Text = sInstalled;
            m_lblNewest.Text = sNewest;
        }
    }
}
