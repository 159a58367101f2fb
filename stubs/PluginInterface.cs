// Stand-in for the host program's plug-in contract, whose assembly can't be had here: only what the
// plug-in uses.
using System;
using System.Collections;
using System.Data;
using System.Windows.Forms;

namespace Com.CalvaZa.RemotePayment.PluginInterface
{
    public interface IPlugin
    {
        String Name { get; }
        ArrayList Commands { get; }
        IPluginHost Host { get; set; }
        ImageList IconList { get; }
    }

    public interface IPluginHost
    {
        int GetSelectedWeek();
        DataSet GetAllChecks();
        DataSet GetSelectedChecks();
        DataRow GetOriginalRowById(int id);
        void TransmitUpdates(bool transmit);
        void ShowInfoMessage(string text, string caption);
        void ShowWarningMessage(string text, string caption);
        void LogInfo(string message, Exception ex);
    }

    /// <summary>
    /// A command that a plug-in offers; the host shows it in its main menu, its toolbar and the
    /// context menu of its checks grid as the flags say, with the plug-in's image at imageIndex.
    /// </summary>
    public class Command
    {
        private string name;
        private EventHandler handler;
        private bool inMainMenu;
        private bool inToolbar;
        private bool inContextMenu;
        private int imageIndex;

        public Command(string name, EventHandler handler, bool inMainMenu, bool inToolbar, bool inContextMenu, int imageIndex)
        {
            this.name = name;
            this.handler = handler;
            this.inMainMenu = inMainMenu;
            this.inToolbar = inToolbar;
            this.inContextMenu = inContextMenu;
            this.imageIndex = imageIndex;
        }

        public string Name { get { return name; } }
        public EventHandler Handler { get { return handler; } }
        public bool InMainMenu { get { return inMainMenu; } }
        public bool InToolbar { get { return inToolbar; } }
        public bool InContextMenu { get { return inContextMenu; } }
        public int ImageIndex { get { return imageIndex; } }
    }
}
