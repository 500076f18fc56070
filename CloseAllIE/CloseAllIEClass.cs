/*
 * Runs the same install check, Internet Explorer shutdown and toolbar layout edit as the form
 * class, but without a form, and then deletes a subfolder of the temporary directory. Main only
 * constructs the class, and the constructor runs every step. Root selection comes first because
 * IsAlreadyInstalled reads m_strRegKey; the process kill runs only when that check passes, while
 * the layout edit and the folder deletion run regardless. Each method catches its own exceptions,
 * so failures are silent.
 */
using System;
using System.Security.Permissions;
using Microsoft.Win32;
using System.IO;
using System.Diagnostics;
using System.Windows.Forms;

namespace CloseAllIE
{
    public class CloseAllIEClass
    {
        /* Registry-related variables */

        private string m_strRegKey = "SOFTWARE";  // registry key to query

        /* Constructor */

        public CloseAllIEClass() {
            // Called unconditionally to create Layout on FirstTimeInstall
            // regardless of IsAlreadyInstalled()
            try
            { 
                // WOW6432Node exists on 64-bit Windows; when opening it returns null, the plain
                // SOFTWARE root is used instead.
                m_strRegKey = "SOFTWARE\\WOW6432Node";
                RegistryKey lmpkgkey =
                          Registry.LocalMachine.OpenSubKey(m_strRegKey);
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

                DeleteTempWebFiles();

            }
            catch( Exception )  {
            }
        }


        /// <summary>
        /// Returns true only for a non-blank Version value. CreateSubKey makes the Preferences key
        /// if it is absent, leaving Version null, which Convert.ToString turns into an empty string
        /// and so false.
        /// </summary>
        private bool IsAlreadyInstalled()
        {

            try {

                string strKeyName = m_strRegKey + "\\Tellelin\\Preferences";
                RegistryKey lmpkgkey = Registry.LocalMachine.CreateSubKey(strKeyName);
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
                // The name is matched without the .exe extension; with no match, no message
                // appears.
                AllProcesses = Process.GetProcessesByName("IEXPLORE");
                // The message offers only OK, so every matched process is killed once it is
                // dismissed. A failing Kill, as for a process that has already exited, is skipped.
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
            RegistryKey Layout = null;
            try
            {
                string strValueName = "ITBar7Layout";
                // Opening with true allows writing, but OpenSubKey returns null when the key is
                // absent; the following GetValue then throws, the catch finds Layout null, and
                // nothing is written.
                Layout =
                          Registry.CurrentUser.OpenSubKey("Software\\Microsoft\\Internet Explorer\\Toolbar\\WebBrowser", true);

                byte[] toolbarLayout = (byte[])Layout.GetValue(strValueName);
                // A missing or empty ITBar7Layout falls back to ITBarLayout, and strValueName
                // records which name supplied the bytes so the write-back goes to that same value.
                if ( (toolbarLayout==null) ||
                     (toolbarLayout.Length<=0) )  {
                     strValueName = "ITBarLayout";
                     toolbarLayout= (byte[])Layout.GetValue(strValueName);
                }

                if ( (toolbarLayout==null) || 
                     (toolbarLayout.Length<=0) )  {
                        Layout.Close();
                        return;
                }

                // Sixteen writes from index 532 zero bytes 532 through 547; an array shorter than
                // 548 bytes throws on an index, and the catch closes the key without writing.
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

                Layout.SetValue(strValueName, toolbarLayout);
                Layout.Close();
            }
            catch( Exception )  {
                if ( Layout != null )  {
                        Layout.Close();
                }
            }
        }

        private void DeleteTempWebFiles() {
             try
             {
                 // GetTempPath ends in a backslash, so a path such as ...\Temp\ becomes
                 // ...\Temp\Low.
                 string sTempPath = Path.GetTempPath();
                 sTempPath += "Low";

                 if(Directory.Exists(sTempPath) == false) {
                     return;
                 }

                 // The pageoweb folder is deleted together with all its contents; a Delete that
                 // throws is ignored by the catch.
                 if(Directory.Exists(sTempPath + "\\pageoweb")) {
                     Directory.Delete(sTempPath + "\\pageoweb", true);
                 }
             }
             catch (Exception)
             {
             }
        }

         [STAThread]
         static void Main() 
         {
             // The constructor does all the work; the instance is not kept, and the program ends
             // when it returns.
             new CloseAllIEClass();
         }
    }

}
