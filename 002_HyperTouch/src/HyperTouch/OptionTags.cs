/*
 * Three enums give the tags for the options screen's buttons, list cells and value controls.
 * Members take their position as their value. Inserting or reordering a member therefore renumbers
 * every member after it, and any stored or compared tag number shifts with it.
 */
namespace HyperTouch
{
    /// <summary>Tag values of the options screen's buttons, cells and value controls.</summary>
    internal enum ButtonTags
    {
        Return, WifiSetup, BlueToothSetup, WirelessConnectionManager,
        AddItem, AddContact, AddBookmark, Init, Search, Compact, Load, Save,
        BrowseBackgroundImage, Reboot, Quit
    }

    internal enum CellTags
    {
        GotoMainMenu, ItemMgr, SetDimension, ShowDisplayOption, ShowHardwareOption, ShowSystemOption,
        LeftTopItem, RightTopItem
    }

    internal enum ControlTags
    {
        WifiOnOff, BlueToothOnOff, CellPhoneOnOff, WifiOnAtStartup, BlutetoothOnAtStartup,
        PinnedLine, PinnedPosition, TodayLine, InformationAreaHeight, BottomMargin,
        UsePhysics, UseFeedback, DrawDefaultItemFrame, DrawDefaultItemCover, UseBackgroundImage,
        EndKeyAction, DoubleEndKeyAction, UseArrowReturnKey, AutomaticStartup, ActivateWhenCloseRequest
    }
}
