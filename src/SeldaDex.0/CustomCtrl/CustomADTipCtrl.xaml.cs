/*
 * Draws a row of page-indicator dots into a rich text box, one per item, showing the selected
 * index as a larger hollow circle and every other index as a filled dot. Setting Count rebuilds
 * the row with index 0 selected, and setting Selected rebuilds it at the current Count.
 */
using System;
using System.Windows.Controls;
using System.Windows.Documents;
using SeldaDex._0.Resources.Strings;

namespace SeldaDex._0.CustomCtrl
{
    public partial class CustomADTipCtrl : UserControl
    {
        private int _count = 0;
        public CustomADTipCtrl()
        {
            InitializeComponent();
        }

        public int Count
        {
            get { return _count; }
            set 
            { 
                _count = value;
                CreateTip(0);
            }
        }

        public int Selected
        {
            set
            {
                CreateTip(value);
            }
        }

        /// <summary>
        /// The rebuild replaces the box's whole content. An index outside 0..Count-1 highlights
        /// nothing: with Count 3 and iSelected 5 you get three filled dots. Count 0 leaves the box
        /// empty.
        /// </summary>
        private void CreateTip(int iSelected)
        {
            try
            {
                Paragraph p = new Paragraph();
                for (int i = 0; i < Count; i++)
                {
                    Run run = new Run();
                    if (i == iSelected)
                    {
                        run.Text = "○";
                        run.FontSize = 14;
                    }
                    else
                    {
                        run.Text = "●";
                    }
                    p.Inlines.Add(run);
                }
                rtbADTip.Blocks.Clear();
                rtbADTip.Blocks.Add(p);
            }
            catch (Exception)
            { 
            }
        }
    }
}
