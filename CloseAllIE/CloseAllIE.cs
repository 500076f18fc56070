/*
 * Closes running Internet Explorer processes when an installation is recorded in the machine
 * registry, then zeroes a run of bytes in the current user's toolbar layout value, all from the
 * constructor of a form that closes itself. The constructor picks the registry root first, because
 * IsAlreadyInstalled builds its key path from m_strRegKey, and only then runs the check, the
 * process kill and the layout edit in that order. Each step swallows its own exceptions, so no
 * failure is reported.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;


//  CloseAllIE kills all IE windows if there are any.

namespace CloseAllIE
{
	public class CloseAllIE : System.Windows.Forms.Form
	{
    
        private string m_strRegKey = "SOFTWARE";  // registry key to query

        private System.ComponentModel.Container components = null;

        public CloseAllIE() 
        {
            // Called unconditionally to create Layout on FirstTimeInstall
            // regardless of IsAlreadyInstalled()
            try
            { 
                // WOW6432Node exists on 64-bit Windows, so it is probed first; the plain SOFTWARE
                // root is restored only when opening it returns null.
                m_strRegKey = "SOFTWARE\\WOW6432Node";
                Microsoft.Win32.RegistryKey lmpkgkey =
                          Microsoft.Win32.Registry.LocalMachine.OpenSubKey(m_strRegKey);
                if ( lmpkgkey == null )  {
                        m_strRegKey = "SOFTWARE";
                }
                else  {
                        lmpkgkey.Close();
                }

                if ( IsAlreadyInstalled() ) {
                       CloseAllIEWindow();
                }

                CreateLayout();


                InitializeComponent();
                // The form closes itself from within its own constructor once the work is done; an
                // exception earlier in the try skips both initialization and this call.
                Close();
            }
            catch( Exception )  {
            }
        }



        /// <summary>
        /// Returns true only for a non-blank Version value under the Preferences key. CreateSubKey
        /// creates that key when it is absent, so on a machine without it Version reads as null,
        /// Convert.ToString turns that into an empty string, and the result is false; a value of
        /// only spaces trims to length 0 and is also false.
        /// </summary>
        private bool IsAlreadyInstalled()
        {

            try {
                string strKeyName = m_strRegKey + "\\Tellelin\\Preferences";
                Microsoft.Win32.RegistryKey lmpkgkey = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(strKeyName);
                if ( lmpkgkey == null)  {
                        lmpkgkey.Close();
                        return( false );
                }

                string strVersion = Convert.ToString( lmpkgkey.GetValue("Version") );
                strVersion = strVersion.Trim();
                if ( strVersion.Length>0) {
                        lmpkgkey.Close();
                        return( true );
                }
                
                lmpkgkey.Close();
                return( false );

            }
            catch( Exception )  {
            }
            return( false );
        }

        private void CloseAllIEWindow() {
            try {
                Process[] AllProcesses;
                // The name is matched without the .exe extension; when nothing matches, no message
                // is shown.
                AllProcesses = Process.GetProcessesByName("IEXPLORE");
                // The user can only click OK, and the kills follow. A failing Kill, as for a
                // process that has already exited, is skipped.
                if(AllProcesses.Length > 0) {
                    MessageBox.Show("myTellelin needs to close your Internet Explorer web browser before continuing. Please click “ok” to continue.",
                              "myTellelin",
                              MessageBoxButtons.OK);
                    foreach(Process oProc in AllProcesses) {
                        try {
                            oProc.Kill();
                        }
                        catch(Exception) {
                        }
                    }
                }
            }
            catch(Exception) {
            }
        }

        private void CreateLayout()
        {
            // Declared outside the try so the catch can close the key if it was opened before a
            // failure.
            Microsoft.Win32.RegistryKey Layout = null;
            try
            {
                Layout =
                          Microsoft.Win32.Registry.CurrentUser.CreateSubKey("Software\\Microsoft\\Internet Explorer\\Toolbar\\WebBrowser");
                // A missing value casts to null and the first index throws, as does an array
                // shorter than 548 bytes; in either case the catch closes the key and nothing is
                // written back.
                byte[] toolbarLayout = (byte[])Layout.GetValue("ITBar7Layout");
                // Sixteen writes starting at index 532 zero bytes 532 through 547, leaving nLen at
                // 548.
                int nLen = 532;
                toolbarLayout[nLen++] = 0;    //At bytes 532-535 there is a number for 
                toolbarLayout[nLen++] = 0;    // whether the Media Button bar is Shown
                toolbarLayout[nLen++] = 0;    // 0 = False, > 0 = True
                toolbarLayout[nLen++] = 0;
                toolbarLayout[nLen++] = 0;
                toolbarLayout[nLen++] = 0;
                toolbarLayout[nLen++] = 0;
                toolbarLayout[nLen++] = 0;
                toolbarLayout[nLen++] = 0;
                toolbarLayout[nLen++] = 0;
                toolbarLayout[nLen++] = 0;
                toolbarLayout[nLen++] = 0;
                toolbarLayout[nLen++] = 0;
                toolbarLayout[nLen++] = 0;
                toolbarLayout[nLen++] = 0;
                toolbarLayout[nLen++] = 0;

                Layout.SetValue("ITBar7Layout", toolbarLayout);
                Layout.Close();
            }
            catch( Exception )  {
                if ( Layout != null )  {
                        Layout.Close();
                }
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing) 
        {
            if (disposing) 
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);        
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(104, 117);
            this.Name = "CloseAllIE";
            this.Text = "CloseAllIE";
        }
		#endregion
	}
}
