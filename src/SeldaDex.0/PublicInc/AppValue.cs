/*
 * Shared fixed sizes for grid tiles and the screen. The first ten are tile sizes named by their
 * width and height; the last three are a zoom size, the 480 by 800 screen size and a minimum size
 * for cartoon views.
 */
using System.Windows;

namespace SeldaDex._0.PublicInc
{
    public class AppValue
    {
        public static Size KGrid135_135Style = new Size(135, 135);
        public static Size KGrid140_233Style = new Size(140, 233);
        public static Size KGrid210_350Style = new Size(210, 350);
        public static Size KGrid140_196Style = new Size(140, 196);
        public static Size KGrid210_210Style = new Size(210, 210);
        public static Size KGrid282_282Style = new Size(282, 282);
        public static Size KGrid252_120Style = new Size(252, 120);
        public static Size KGrid372_120Style = new Size(372,120);
        public static Size KGrid384_120Style = new Size(384,120);
        public static Size KGrid372_180Style = new Size(372,180);


        public static  Size KZoomStyle = new Size(480, 800);

        public static  Size ScreenSize = new Size(480, 800);

        public static  Size CartoonMinSize = new Size(300, 800);

    }

    
}
