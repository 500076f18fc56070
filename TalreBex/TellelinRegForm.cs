using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.InteropServices;


using mshtml;
using System.Diagnostics;
using Microsoft.Win32;



namespace TalreBex
{
    public class TellelinRegForm : System.Windows.Forms.Form
    {
        string strVersion = "2.0.0.21";
        int  nSmallScreenWidth =  1024;
        int  nSmallScreenHeight =  768;

        string sPath;

        string sCloseURL = "close.aspx";
        string sAddPref = "AddPrefWidget.aspx";
        string sStartURL = "Default_2.aspx";
        string sLoginURL = "login_2.aspx";
        string sRegisterURL = "register_2.aspx";
        string sStep3URL = "RegisterStep3.aspx";
        string sStepLoginDoneURL = "RegisterStep5_2.aspx";
        string sCancelURL = "Cancel.aspx";
        string sErrorURL = "Error.aspx";

        string sGUID;
        string sBaseURL;
        string sAddInPage;
        
        string m_strRegKey = "SOFTWARE" ;

        bool bStatus = false;
        bool bIsAlreadyInstalled = false;

        string sCustomerId = "";

        private AxSHDocVw.AxWebBrowser axWebBrowser1;

        string sAddToLPPage;


        public void SetCustomerId(string a_sCustomerId)
        {
            sCustomerId = a_sCustomerId;
        }

        public bool GetStatus()
        {
            return bStatus;
        }

        private bool InstallRegistrySite(string strSite,string strBase,string strAddinpage,string strAddtolppage)
        {
            try
            {
                String sRegKey = m_strRegKey + "\\Tellelin\\Preferences\\" + strSite;

                Logging.Log.Write("Read Registry.LocalMachine: " + sRegKey);
                RegistryKey myKey = Registry.LocalMachine.CreateSubKey(sRegKey);
                if (myKey == null)
                {
                    Logging.Log.Write("Null registry key");
                    myKey.Close();
                    return false;
                }

                Logging.Log.Write("Set BaseURL " + strBase);
                myKey.SetValue("BaseURL", strBase);

                Logging.Log.Write("Set AddInPage " + strAddinpage);
                myKey.SetValue("AddInPage", strAddinpage);

                Logging.Log.Write("Set AddToLPPage " + strAddtolppage);
                myKey.SetValue("AddToLPPage", strAddtolppage);

                myKey.Close();

                return true;
            }
            catch(Exception e)
            {
                Logging.Log.Write("Error in InstallRegistrySite " + e.ToString());
            }
            return false;
        }

        private bool IsAlreadyInstalled()
        {
            try
            {
                string sRegKey = m_strRegKey + "\\Tellelin\\Preferences";

                Logging.Log.Write("Read Registry.LocalMachine: " + sRegKey);
                RegistryKey myKey = Registry.LocalMachine.CreateSubKey(sRegKey);
                if (myKey == null)
                {
                    Logging.Log.Write("Null registry key");
                    myKey.Close();
                    sGUID = "";
                    return false;
                }

                string version = Convert.ToString(myKey.GetValue("Version"));
                version = version.Trim();
                if (version.Length > 0)
                {
                    myKey.Close();
                    return true;
                }

                myKey.Close();

                return false;
            }
            catch (Exception e)
            {
                Logging.Log.Write("Error in IsAlreadyInstalled " + e.ToString());
                Logging.Log.Write("Error in IsAlreadyInstalled");
            }
            return false;
        }

        private bool InstallRegistry()
        {
            try
            {
                string sRegKey = m_strRegKey + "\\Tellelin\\Preferences";

                Logging.Log.Write("Read Registry.LocalMachine: " + sRegKey);
                RegistryKey myKey = Registry.LocalMachine.CreateSubKey(sRegKey);
                if (myKey == null)
                {
                    Logging.Log.Write("Null registry key");
                    myKey.Close();
                    sGUID = "";
                    return false;
                }

                Logging.Log.Write("Set CurrentSet to ProdSite");
                myKey.SetValue("CurrentSet", "ProdSite");

                Logging.Log.Write("Set DEBUG to OFF");
                myKey.SetValue("DEBUG", "OFF");

                Logging.Log.Write("Set Version to " + strVersion);
                myKey.SetValue("Version", strVersion);

                Logging.Log.Write("Set SmallScreenWidth to " + nSmallScreenWidth.ToString());
                myKey.SetValue("SmallScreenWidth", nSmallScreenWidth);

                Logging.Log.Write("Set SmallScreenHeight to " + nSmallScreenHeight.ToString());
                myKey.SetValue("SmallScreenHeight", nSmallScreenHeight);

                Logging.Log.Write("Set CustomerId to " + sCustomerId);
                myKey.SetValue("CustomerId", sCustomerId);
                myKey.Close();

                string strBaseURLProd = "";
                string strBaseURLStaging = "";
                string strBaseURLProdPro = "";

                strBaseURLProd = "http://prod.portal.example/portalapp_v2/";

                strBaseURLStaging = "http://beta.portal.example/portalapp_v2/";

                strBaseURLProdPro = "http://qa.portal.example/portalapp_v2/";

                  if( InstallRegistrySite("StagingSite",strBaseURLStaging,"AdDisplay2.aspx?","AddToPrefWidget.aspx?Keyword=") == false)
                     return false;

                if( InstallRegistrySite("ProProdSite",strBaseURLProdPro,"AdDisplay2.aspx?","AddToPrefWidget.aspx?Keyword=") == false)
                    return false;

                if( InstallRegistrySite("ProdSite",strBaseURLProd,"AdDisplay2.aspx?","AddToPrefWidget.aspx?Keyword=") == false)
                    return false;

                return true;              
            }
            catch(Exception e)
            {
                Logging.Log.Write("Error in InstallRegistry " + e.ToString());
                Logging.Log.Write("Error in InstallRegistry");
            }
            return false;
        }

        private bool CheckRegistry()
        {
            try
            {
                string sRegKey = m_strRegKey + "\\Tellelin\\Preferences";

                Logging.Log.Write("Read Registry.LocalMachine: " + sRegKey);
                RegistryKey myKey = Registry.LocalMachine.CreateSubKey(sRegKey);
                if (myKey == null)
                {
                    Logging.Log.Write("Null registry key");
                    myKey.Close();
                    sGUID = "";
                    return false;
                }

                Logging.Log.Write("Read GUID");
                sGUID= Convert.ToString(myKey.GetValue("GUID"));
                Logging.Log.Write("Read GUID = " + sGUID);

                if ( sGUID.Length <= 0 )
                {
                    Logging.Log.Write("GUID not present, create GUID ");
                    sGUID = CreateGUID(); 
                }                                               

                Logging.Log.Write("Read Registry.LocalMachine: " + sRegKey);

                Logging.Log.Write("Read CurrentSet");
                string strCurrentSet=Convert.ToString(myKey.GetValue("CurrentSet"));
                myKey.Close();

                myKey = null;
                Logging.Log.Write("Read Registry.LocalMachine: " + sRegKey + strCurrentSet);
                myKey = Registry.LocalMachine.CreateSubKey(sRegKey + "\\"+ strCurrentSet);
                if (myKey == null)
                {
                    Logging.Log.Write("Null registry key");
                    myKey.Close();
                    sGUID = "";
                    return false;
                }


                Logging.Log.Write("Read BaseURL");
                sBaseURL = Convert.ToString(myKey.GetValue("BaseURL"));
                Logging.Log.Write("Read BaseURL = " + sBaseURL);

                Logging.Log.Write("Read AddInPage");
                sAddInPage = Convert.ToString(myKey.GetValue("AddInPage"));

                Logging.Log.Write("Read AddToLPPage");
                sAddToLPPage = Convert.ToString(myKey.GetValue("AddToLPPage"));

                Logging.Log.Write("GUID = " + sGUID);
                Logging.Log.Write("BaseURL = " + sBaseURL);
                Logging.Log.Write("AddInPage = " + sAddInPage);
                Logging.Log.Write("AddToLPPage = " + sAddToLPPage);

                myKey.Close();

                if (sGUID.Length <= 0 || sBaseURL.Length <= 0 )
                    return false;
                
                return true;
            }
            catch(Exception e)
            {
                Logging.Log.Write("Error in CheckRegistry " + e.ToString());
                Logging.Log.Write("Error in CheckRegistry");
            }            
            return false;
        }

        string CreateGUID() {
            Guid g = Guid.NewGuid();
            return g.ToString();
        }

        void CreateRegistryEntry()
        {
            string sRegKey = m_strRegKey + "\\Tellelin\\Preferences";

            Logging.Log.Write("Read Registry.LocalMachine:" + sRegKey);
            RegistryKey myKey = Registry.LocalMachine.CreateSubKey(sRegKey);

            Logging.Log.Write("Set GUID=" + sGUID);
            myKey.SetValue("GUID",sGUID);

            Logging.Log.Write("New GUID:" + sGUID);
            myKey.Close();
        }

        void CreateLayout() {
            RegistryKey myKey = null;
            try {
                String strValueName = "ITBar7Layout";
                Logging.Log.Write("Read Registry.CurrentUser\\Software\\Microsoft\\Internet Explorer\\Toolbar\\WebBrowser");
                myKey = Registry.CurrentUser.CreateSubKey("Software\\Microsoft\\Internet Explorer\\Toolbar\\WebBrowser");
                Logging.Log.Write("Read ITBar7Layout");
                byte [] toolbarLayout = (byte []) myKey.GetValue(strValueName);
                if ( toolbarLayout == null || toolbarLayout.Length <= 0 ) {
                    strValueName = "ITBarLayout";
                    toolbarLayout = (byte []) myKey.GetValue(strValueName);
                }
                // After 532 byte we have the CLSID
                int i = 532;
                toolbarLayout[i++] = 0xab;
                toolbarLayout[i++] = 0xea;
                toolbarLayout[i++] = 0x2d;
                toolbarLayout[i++] = 0x8a;
                toolbarLayout[i++] = 0x86;
                toolbarLayout[i++] = 0x68;
                toolbarLayout[i++] = 0xfc;
                toolbarLayout[i++] = 0x4b;
                toolbarLayout[i++] = 0xb7;
                toolbarLayout[i++] = 0xca;
                toolbarLayout[i++] = 0x09;
                toolbarLayout[i++] = 0x5b;
                toolbarLayout[i++] = 0xc3;
                toolbarLayout[i++] = 0x26;
                toolbarLayout[i++] = 0xe8;
                toolbarLayout[i++] = 0x07;

                Logging.Log.Write("Set " + strValueName);
                myKey.SetValue(strValueName,toolbarLayout);
                myKey.Close();
            } catch (Exception e) {
                Logging.Log.Write("Exception to set IE layout: " + e.ToString());
                if (myKey != null)
                    myKey.Close();
            }
        }

        public void ChangeBarSize()
        {
            try
            {
                RegistryKey myKeyLM = Registry.LocalMachine.OpenSubKey (@"SOFTWARE\Microsoft\Internet Explorer\Explorer Bars\{8A2DEAAB-6886-4BFC-B7CA-095BC326E807}",true);
                if (myKeyLM == null)
                {
                    return ;
                }

                byte[] aBarSize = (byte[])myKeyLM.GetValue("BarSize");

                int nScreenWidth = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width;
                int nScreenHeight = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height;

                aBarSize[0] = 0x4b;
                aBarSize[1] = 0x01;

                if ((nScreenWidth <= nSmallScreenWidth) || (nScreenHeight <= nSmallScreenHeight))
                {
                    aBarSize[0] = 0x85;
                    aBarSize[1] = 0x00;
                }


                Logging.Log.Write("Set BarSize");
                myKeyLM.SetValue("BarSize", aBarSize);
                myKeyLM.Close();
                myKeyLM = null;


                RegistryKey myKeyCU = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Internet Explorer\Explorer Bars\{8A2DEAAB-6886-4BFC-B7CA-095BC326E807}",true);
                if (myKeyCU == null)
                {
                    return ;
                }
            

                Logging.Log.Write("Set BarSize");
                myKeyCU.SetValue("BarSize", aBarSize);
                myKeyCU.Close();
                myKeyCU = null;
            }
            catch(Exception ) 
             {
             }
            
        }

        public void ChangeButtonPosition()
        {
            try
            {
            int iSubKeys = -1;

            RegistryKey keyMain = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Internet Explorer\Extensions");

            if (keyMain == null)
            {
                Logging.Log.Write("ChangeButtonPosition failed to open Software\\Microsoft\\Internet Explorer\\Extensions");
                return ;
            }

            string [] aNames = keyMain.GetSubKeyNames() ;

            foreach (string  strName in aNames   )
            {
               RegistryKey myKey = keyMain.OpenSubKey(strName);

                if (myKey != null)
                {
                    String sVisible = Convert.ToString(myKey.GetValue("Default Visible"));
                    myKey.Close();
                    if (sVisible == "Yes")
                    {
                        RegistryKey CUkey = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Ext\Settings\"+strName);
                        if ( CUkey == null)
                        {
                            iSubKeys++;

                            if (strName.IndexOf("8A2DEAAB-6886-4BFC-B7CA-095BC326E807") >= 0)
                                 break;
                        }
                        else
                            CUkey.Close();
                    }
                }
            }
            keyMain.Close();

            if (iSubKeys < 0)
            {
                Logging.Log.Write("ChangeButtonPosition iSubKeys is not present");
                return ;
            }

            iSubKeys += 16;

            RegistryKey myKeyWrite = Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\Internet Explorer\LowRegistry\CommandBar");

            byte[] aButtonLayout = (byte[])myKeyWrite.GetValue("ButtonLayout");


            if (aButtonLayout != null && aButtonLayout.Length > 0)
            {
                byte nValue = Convert.ToByte(iSubKeys);
                int nMatch = -1;

                bool bFound = false;
                Logging.Log.Write("check byteid = " + nValue.ToString());
                foreach (byte n in aButtonLayout)
                {
                    nMatch++;
                    if (nValue == n && aButtonLayout[nMatch] == nValue && aButtonLayout[nMatch+1] == 1 && aButtonLayout[nMatch+2] == 0 && aButtonLayout[nMatch+3] == 0)
                    {
                        bFound = true;
                        if (nMatch == 4)
                            break;
            
                        for (int i = nMatch + 3; i >= 8; i--)
                        {
                            byte x = aButtonLayout[i];
                            aButtonLayout[i] = aButtonLayout[i - 4];
                            aButtonLayout[i - 4] = x;
                        }
                       
                        myKeyWrite.SetValue("ButtonLayout",aButtonLayout);

                        break;
                    }
                }
                
                if (bFound == false)
                {
                    byte[] aButtonLayoutNew = new byte[aButtonLayout.Length + 4];

                    aButtonLayout.CopyTo(aButtonLayoutNew, 0);
                    for (int i = aButtonLayout.Length - 1; i >= 4; i--)
                    {
                        byte x = aButtonLayoutNew[i];
                        aButtonLayoutNew[i] = 0;
                        aButtonLayoutNew[i + 4] = x;
                    }

                    int iValue = 4;
                    aButtonLayoutNew[iValue++] = Convert.ToByte(iSubKeys);
                    aButtonLayoutNew[iValue++] = Convert.ToByte(1);
                    aButtonLayoutNew[iValue++] = Convert.ToByte(0);
                    aButtonLayoutNew[iValue++] = Convert.ToByte(0);

                    Logging.Log.Write("Set ButtonLayout already id not present set new one ");
                    myKeyWrite.SetValue("ButtonLayout",aButtonLayoutNew);
                }
            }
            else
            {
                aButtonLayout = new byte[32];
                int iIndex = 0;
                aButtonLayout[iIndex++] = Convert.ToByte(7);
                aButtonLayout[iIndex++] = Convert.ToByte(0);
                aButtonLayout[iIndex++] = Convert.ToByte(0);
                aButtonLayout[iIndex++] = Convert.ToByte(0);
                aButtonLayout[iIndex++] = Convert.ToByte(iSubKeys);
                aButtonLayout[iIndex++] =  Convert.ToByte(1);
                aButtonLayout[iIndex++] =  Convert.ToByte(0);
                aButtonLayout[iIndex++] =  Convert.ToByte(0);
                aButtonLayout[iIndex++] = Convert.ToByte(1);
                aButtonLayout[iIndex++] = Convert.ToByte(1);
                aButtonLayout[iIndex++] =  Convert.ToByte(0);
                aButtonLayout[iIndex++] =  Convert.ToByte(0);

                aButtonLayout[iIndex++] = Convert.ToByte(3);
                aButtonLayout[iIndex++] =  Convert.ToByte(1);
                aButtonLayout[iIndex++] =  Convert.ToByte(0);
                aButtonLayout[iIndex++] =  Convert.ToByte(0);

                aButtonLayout[iIndex++] = Convert.ToByte(4);
                aButtonLayout[iIndex++] =  Convert.ToByte(1);
                aButtonLayout[iIndex++] =  Convert.ToByte(0);
                aButtonLayout[iIndex++] =  Convert.ToByte(0);

                aButtonLayout[iIndex++] = Convert.ToByte(5);
                aButtonLayout[iIndex++] =  Convert.ToByte(1);
                aButtonLayout[iIndex++] =  Convert.ToByte(0);
                aButtonLayout[iIndex++] =  Convert.ToByte(0);

                aButtonLayout[iIndex++] = Convert.ToByte(6);
                aButtonLayout[iIndex++] =  Convert.ToByte(1);
                aButtonLayout[iIndex++] =  Convert.ToByte(0);
                aButtonLayout[iIndex++] =  Convert.ToByte(0);


                aButtonLayout[iIndex++] = Convert.ToByte(7);
                aButtonLayout[iIndex++] =  Convert.ToByte(1);
                aButtonLayout[iIndex++] =  Convert.ToByte(0);
                aButtonLayout[iIndex++] =  Convert.ToByte(0);

                Logging.Log.Write("Set ButtonLayout not present, set new one");
                myKeyWrite.SetValue("ButtonLayout",aButtonLayout);
            }
            myKeyWrite.Close();
            myKeyWrite =null;
            }
            catch(Exception )
            {
            }
        }

        void CloseAllIE()
        {
            Process[] ps = Process.GetProcessesByName("IEXPLORE");
            if (ps.Length > 0 )
            {
                System.Windows.Forms.MessageBox.Show("myTellelin needs to close your Internet Explorer web browser before continuing. Please click \u201cok\u201d to continue.", "myTellelin",
                                              System.Windows.Forms.MessageBoxButtons.OK);
                foreach (Process p in ps)
                {
                    try
                    {
                        p.Kill();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

         public void Init()
        {
            // Check for 64bit system

            m_strRegKey = "SOFTWARE\\WOW6432Node" ;

            RegistryKey myKey = Registry.LocalMachine.OpenSubKey(m_strRegKey);
            if (myKey == null)
            {
                m_strRegKey = "SOFTWARE" ;
            }
            else
                myKey.Close();

            bIsAlreadyInstalled = IsAlreadyInstalled();
            

            InitializeComponent();

            if (InstallRegistry() == false)
            {
                Logging.Log.Write("InstallRegistry failed");
                return ;
            }

            if (CheckRegistry() == false)
            {
                Logging.Log.Write("Failed to read registry CheckRegistry");
                return ;
            }

            sPath = sBaseURL;

            sCloseURL = sPath + sCloseURL;
            sStartURL = sPath + sStartURL;
            sRegisterURL = sPath + sRegisterURL;
            sStep3URL = sPath + sStep3URL;
            sStepLoginDoneURL = sPath + sStepLoginDoneURL;
            sCancelURL = sPath + sCancelURL;
            sErrorURL = sPath + sErrorURL;
            sAddPref = sPath + sAddPref;

            object oMissing = null;

            axWebBrowser1.Navigate(GetAddGuidInURL(sStartURL) + "&Version="+strVersion + "&CId=" + sCustomerId, ref oMissing, ref oMissing, ref oMissing, ref oMissing);                    
         }

        #region properties
        mshtml.HTMLDocument document
        {
            get
            {
                return (mshtml.HTMLDocument)axWebBrowser1.Document;
            }
        }

        mshtml.HTMLBody body
        {
            get
            {
                return (mshtml.HTMLBody)((mshtml.DispHTMLDocument)document).body;
            }
        }
        #endregion

        #region Methods
        string GetAddGuidInURL (string strURL)
        {
            return strURL + "?GUID=" + sGUID;            
        }

        string FormatURL (string sURL)
        {
            string sUrlValue;
            int  nLen; 

             nLen = sURL.IndexOf('?');
            if (nLen > 0)
            {
                 sUrlValue = sURL.Substring(0,nLen);
            }
            else 
            {
                 sUrlValue = sURL;
            }
            return sUrlValue;
        }
        #endregion

        private System.ComponentModel.Container components = null;

        public TellelinRegForm()
        {
        }
        protected override void Dispose( bool disposing)
        {
            if(disposing && components!=null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.Resources.ResourceManager rm = new System.Resources.ResourceManager(typeof(TellelinRegForm));
            this.axWebBrowser1 = new AxSHDocVw.AxWebBrowser();
            ((System.ComponentModel.ISupportInitialize)(this.axWebBrowser1)).BeginInit();
            this.SuspendLayout();
            // 
            // axWebBrowser1
            // 
            this.axWebBrowser1.Enabled = true;
            this.axWebBrowser1.Location = new System.Drawing.Point(0, 0);
            this.axWebBrowser1.OcxState = ((System.Windows.Forms.AxHost.State)(rm.GetObject("axWebBrowser1.OcxState")));
            this.axWebBrowser1.Size = new System.Drawing.Size(664, 504);
            this.axWebBrowser1.TabIndex = 0;
            this.axWebBrowser1.NavigateComplete2 += new AxSHDocVw.DWebBrowserEvents2_NavigateComplete2EventHandler(this.axWebBrowser1_NavigateComplete2);
            this.axWebBrowser1.DocumentComplete += new AxSHDocVw.DWebBrowserEvents2_DocumentCompleteEventHandler(this.axWebBrowser1_DocumentComplete);
            // 
            // TellelinRegForm
            // 
            this.AutoScale = false;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(664, 504);
            this.Controls.Add(this.axWebBrowser1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(rm.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TellelinRegForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "myTellelin Setup";
            this.Closed += new System.EventHandler(this.TellelinRegForm_Closed);
            ((System.ComponentModel.ISupportInitialize)(this.axWebBrowser1)).EndInit();
            this.ResumeLayout(false);

        }
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static int Main(string[] args)
        {
            Application.EnableVisualStyles();

            TellelinRegForm tellelinReg = new TellelinRegForm();
            if (args.Length > 0 )
            {
                for (int i = 0; i < args.Length ;i++)
                {
                    string str=args[i].PadRight(2);
                    if (str.Substring(0,2).ToLower() == "-b")
                    {
                        tellelinReg.ChangeButtonPosition();
                        tellelinReg.ChangeBarSize();
                        return 0;
                    } else 
                    if (str.Substring(0,2).ToLower() == "-c")
                    {
                        tellelinReg.SetCustomerId(str.Substring(2));
                    }
                }
            }

            tellelinReg.Init();
            Application.Run(tellelinReg);

            if (tellelinReg.GetStatus()) 
                return 0;

            return -1;
        }

        private void axWebBrowser1_DocumentComplete(object sender, AxSHDocVw.DWebBrowserEvents2_DocumentCompleteEvent e)
        {
        }

        private void axWebBrowser1_NavigateComplete2(object sender, AxSHDocVw.DWebBrowserEvents2_NavigateComplete2Event e)
        {
                string sURL = e.uRL.ToString();
                Logging.Log.Write("Navigated:=" + sURL );        

                int nExtralWidth = 5;
                int nExtralHeight = 20;
                int nWidth;
                int nHeight;
                nWidth = this.Width;
                

                if (FormatURL(sURL).ToLower() == sStartURL.ToLower())
                {
                    nWidth = ( 560 + 20)  +  nExtralWidth ;
                    nHeight = (390 + 50) +  nExtralHeight ;
                    this.Width = nWidth;
                    this.Height = nHeight ;
                    this.axWebBrowser1.Width = this.Width;
                    this.axWebBrowser1.Height = this.Height;
                }

                if (FormatURL(sURL).ToLower() == sRegisterURL.ToLower())
                {
                    nWidth = (500 + 60  )  +  nExtralWidth ;
                    nHeight = (620 + 85)  +  nExtralHeight ;
                    this.Width = nWidth;
                    this.Height = nHeight ;
                    this.axWebBrowser1.Width = this.Width;
                    this.axWebBrowser1.Height = this.Height;
                }

                //register_step3
                if (FormatURL(sURL).ToLower() == sStep3URL.ToLower())
                {
                    nWidth = (520 + 60) +  nExtralWidth ;
                    nHeight = (640 + 30 ) +  nExtralHeight ;
                    this.Width = nWidth;
                    this.Height = nHeight ;
                    this.axWebBrowser1.Width = this.Width;
                    this.axWebBrowser1.Height = this.Height;
                }

                if (FormatURL(sURL).ToLower() == sAddPref.ToLower())
                {
                    nWidth = (495 + 60) +  nExtralWidth ;
                    nHeight = (545 + 70) +  nExtralHeight ;
                    this.Width = nWidth;
                    this.Height = nHeight ;
                    this.axWebBrowser1.Width = this.Width;
                    this.axWebBrowser1.Height = this.Height;
                }

                if (FormatURL(sURL).ToLower() == sStepLoginDoneURL.ToLower())
                {
                    nWidth = (480 + 0) +  nExtralWidth ;
                    nHeight = (455 + 0) +  nExtralHeight  ;
                    this.Width = nWidth;
                    this.Height = nHeight ;
                    this.axWebBrowser1.Width = this.Width;
                    this.axWebBrowser1.Height = this.Height;

                    char [] charsToSplit = { '&','?' };
                    string[] aValues = sURL.Split(charsToSplit);
                    foreach (string sString in aValues)
                    {
                        if ( sString.Length > 0)
                        {
                            string[] aPair = sString.Split('=');
                            if ( aPair.Length > 0 && aPair[0].ToLower() == "guid")
                            {
                                sGUID = aPair[1];
                                Logging.Log.Write("In LoginDone page Set GUID=" + sGUID);
                                CreateRegistryEntry();
                                break;
                            }
                        }
                    }

                }
                this.axWebBrowser1.Width = this.Width + 15;
                this.axWebBrowser1.Height = this.Height + 15;

                if (FormatURL(sURL).ToLower() == sCloseURL.ToLower())
                {
                    Logging.Log.Write("Closing...");
                    
                    char [] charsToSplit = { '&','?' };
                    string[] aValues = sURL.Split(charsToSplit);
                    foreach (string sString in aValues)
                    {
                        if ( sString.Length > 0)
                        {
                            string[] aPair = sString.Split('=');
                            if ( aPair.Length > 0 && aPair[0].ToLower() == "guid")
                            {
                                sGUID = aPair[1];
                                Logging.Log.Write("In Closing page Set GUID=" + sGUID);
                                CreateRegistryEntry();
                                break;
                            }
                        }
                    }
                    CreateLayout();
                    CloseAllIE();
                    bStatus = true;
                    Logging.Log.Write("Close Form with status true");
                    this.Close();
                    Logging.Log.Write("Close Form with status true done.");
                }

                if (FormatURL(sURL).ToLower() == sCancelURL.ToLower() || FormatURL(sURL).ToLower() == sErrorURL.ToLower() )
                {
                    if (bIsAlreadyInstalled == true)
                        bStatus = true; 
                    else
                        bStatus = false; 
                    this.Close();
                }

                this.Left = (System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Width - this.Width) / 2;
                this.Top = (System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height - this.Height) / 2;
 
        }

        private void TellelinRegForm_Closed(object sender, System.EventArgs e)
        {
        }
    }
}
