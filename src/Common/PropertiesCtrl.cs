/*
 * Serves as a base panel for property editors bound to an SMSClient. LoadProps stores the client
 * that Client then exposes, and SaveProps does nothing here, so subclasses override both to fill
 * their fields and write them back.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel.Design;

using Valmebex.ATSMS.Remote.Client;

namespace Valmebex.ATSMS.Remote.Common
{
    public class PropertiesCtrl : System.Windows.Forms.UserControl    
	{
        private SMSClient m_smsclient = null;
        #region Public Properties
        public SMSClient Client { get { return m_smsclient; } set { m_smsclient = value; } }
        #endregion


        #region Public Methods
        
        #region Overridable
        /// <summary>
        /// Only this base method assigns the client during loading; an override that skips it
        /// leaves Client as it was.
        /// </summary>
        public virtual void LoadProps(SMSClient client)
        {
            m_smsclient = client;
        }
        public virtual void SaveProps(SMSClient client)
        {
            
        }
        #endregion
        #endregion

        #region Constructors & Destructor
        public PropertiesCtrl()
        {
            InitializeComponent();
            // Reading Handle forces the native window to be created now rather than when the
            // control is first shown; the discard just drops the value.
            _ = Handle;
        }
		
        #endregion

		
		#region Component Designer generated code
		#region private void InitializeComponent()
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.SuspendLayout();
            // 
            // PropertiesCtrl
            // 
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(153)))), ((int)(((byte)(180)))), ((int)(((byte)(209)))));
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.DoubleBuffered = true;
            this.Name = "PropertiesCtrl";
            this.Size = new System.Drawing.Size(126, 131);
            this.ResumeLayout(false);

        }
        #endregion
        #endregion
	}
}
