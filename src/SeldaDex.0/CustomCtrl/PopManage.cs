/*
 * Finds the popup container that hosts a content element and closes it. The lookup climbs exactly
 * four parents, three Grids and then a PopupCotainer; any other layout ends in a caught exception
 * or a null result, so PopClose does nothing.
 */
using System;
using System.Windows;
using System.Windows.Controls;


namespace SeldaDex._0.CustomCtrl
{
    public static class PopManage
    {
        public static PopupCotainer GetPop(FrameworkElement content)
        {
            try
            {
                return (((content.Parent as Grid).Parent as Grid).Parent as Grid).Parent as PopupCotainer;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static void PopClose(this FrameworkElement popupContent)
        {
            var pop = GetPop(popupContent);
            if (null != pop)
            {
                pop.Close();
            }
        }
    }
}
