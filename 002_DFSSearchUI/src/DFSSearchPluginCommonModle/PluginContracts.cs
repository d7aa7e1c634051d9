using System.Collections.Generic;
using System.Windows.Input;

namespace DFSSearchPluginCommonModle
{
    public delegate void SelectedItemChangedEventHandler(string pluginName, BaseFileInfo item);

    public delegate void ItemDoubleClickEventHandler(string pluginName, BaseFileInfo item);

    public delegate void HeaderClickEventHandler(string pluginName);

    public delegate void PluginQueryFinishedEventHandler(string pluginName);

    /// <summary>
    /// A result type's full view: its result list, its top view on the all-results page and its
    /// preview.
    /// </summary>
    public interface IPluginView
    {
        string PluginName { get; set; }

        string PluginDisplayName { get; set; }

        int HitCount { get; set; }

        int OrderIndex { get; set; }

        /// <summary>
        /// The device searched: 1 this PC, 2 or 3 the remote device.
        /// </summary>
        int Category { get; set; }

        ITopView TopView { get; set; }

        IPreviewView PreviewView { get; set; }

        event PluginQueryFinishedEventHandler PluginQueryFinished;

        /// <summary>
        /// Creates the top and preview views; topCount is the number of results the top view shows.
        /// </summary>
        void Initialize(int topCount);

        void UnInitialize();

        /// <summary>
        /// Starts over for a new search with these keywords and sequence id.
        /// </summary>
        void KeywodsChanged(string keywords, int seqId);
    }

    /// <summary>
    /// A short list of a type's best results on the all-results page.
    /// </summary>
    public interface ITopView
    {
        string PluginName { get; set; }

        string PluginDisplayName { get; set; }

        int HitCount { get; set; }

        int OrderIndex { get; set; }

        int Category { get; set; }

        event SelectedItemChangedEventHandler SelectionChanged;

        event ItemDoubleClickEventHandler ItemDoubleClick;

        event HeaderClickEventHandler HeaderClick;

        IEnumerable<BaseFileInfo> GetItems();

        void SetItems(IEnumerable<BaseFileInfo> items);

        void ClearItems();

        void ClearSelectedItem();

        /// <summary>
        /// Applies file updates (UpdateStatus "ADD" or "DELETE") to the list.
        /// </summary>
        void UpdateItems(IEnumerable<BaseFileInfo> updateItems);

        void ItemTopDoubleClick(BaseFileInfo item);

        void ItemTopCopyLink(BaseFileInfo item);

        void ItemKeyDown(object sender, KeyEventArgs e);

        void ItemMouseMove(object sender, MouseEventArgs e);

        void ItemMouseLeftButtonUp(object sender, MouseButtonEventArgs e);

        void ItemMouseLeftButtonDown(object sender, MouseButtonEventArgs e);
    }

    /// <summary>
    /// Shows the selected result: its content where it can be previewed, else its icon.
    /// </summary>
    public interface IPreviewView
    {
        string PluginName { get; set; }

        int Category { get; set; }

        void LoadPreview(BaseFileInfo item);

        void UnLoadPreview();

        void Show();

        void Hide();
    }
}
