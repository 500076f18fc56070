// Stand-in for Internet Explorer's WebBrowser ActiveX control (AxSHDocVw.AxWebBrowser), which has
// no COM host under Mono. It renders no page: a one-line address box across its top shows where it
// is, and Enter in that box navigates to what was typed, as the registration pages would.
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace AxSHDocVw
{
    public delegate void DWebBrowserEvents2_NavigateComplete2EventHandler(object sender, DWebBrowserEvents2_NavigateComplete2Event e);

    public delegate void DWebBrowserEvents2_DocumentCompleteEventHandler(object sender, DWebBrowserEvents2_DocumentCompleteEvent e);

    public class DWebBrowserEvents2_NavigateComplete2Event
    {
        public object uRL;

        public DWebBrowserEvents2_NavigateComplete2Event(object uRL)
        {
            this.uRL = uRL;
        }
    }

    public class DWebBrowserEvents2_DocumentCompleteEvent
    {
        public object uRL;

        public DWebBrowserEvents2_DocumentCompleteEvent(object uRL)
        {
            this.uRL = uRL;
        }
    }

    public class AxWebBrowser : Control, ISupportInitialize
    {
        private TextBox address = new TextBox();

        public event DWebBrowserEvents2_NavigateComplete2EventHandler NavigateComplete2;
        public event DWebBrowserEvents2_DocumentCompleteEventHandler DocumentComplete;

        public AxWebBrowser()
        {
            address.Dock = DockStyle.Top;
            address.KeyDown += new KeyEventHandler(this.address_KeyDown);
            Controls.Add(address);
        }

        public AxHost.State OcxState { get; set; }

        public object Document
        {
            get { return null; }
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        public void Navigate(string URL, ref object flags, ref object targetFrameName, ref object postData, ref object headers)
        {
            address.Text = URL;
            if (NavigateComplete2 != null)
                NavigateComplete2(this, new DWebBrowserEvents2_NavigateComplete2Event(URL));
            if (DocumentComplete != null)
                DocumentComplete(this, new DWebBrowserEvents2_DocumentCompleteEvent(URL));
        }

        private void address_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode != Keys.Enter)
                return;
            object oMissing = null;
            Navigate(address.Text, ref oMissing, ref oMissing, ref oMissing, ref oMissing);
        }
    }
}
