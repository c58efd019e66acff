/*
 * Declares delegate types for grid item clicks, app exit choices, preview visibility and share
 * results.
 */
using SeldaDex._0.EnumLib;

namespace SeldaDex._0.CustomCtrl
{
    public delegate void ClickGridItemEventHandler(object sender, int pos);
    public delegate void HandleAppExitEvent(TExit exitEnum);
    public delegate void PreviewEventHandler(bool IsShow);
    public delegate void ShareCompleteEventHandler(bool IsSuccess);
}
