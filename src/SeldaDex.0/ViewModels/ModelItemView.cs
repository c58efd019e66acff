/*
 * One layout template of up to six grid item controls. AddItemEntry fills the next slot in order,
 * binding the item and making the control visible. The template style decides which slot, if any,
 * gets the large 282×282 display. The caller must put the controls into ItemArray before adding
 * items.
 */
using System.Collections.Generic;
using SeldaDex._0.CustomCtrl;
using SeldaDex._0.EnumLib;

namespace SeldaDex._0.ViewModels
{
    /// <summary>
    /// 模板视图项，模板其中一个项
    /// </summary>
    public class ModelItemView
    {
        /// <summary>
        /// 一个模板里控件总个数
        /// </summary>
        public static readonly int KTemplateElemNum = 6;
        /// <summary>
        /// 视图风格
        /// </summary>
        public enum TModelStyle
        {
            ERightUpStyle,//右上
            ERightDownStyle,//右下
            ELeftUpStyle,//左上
            ELeftDownStyle,//左下
        }
        /// <summary>
        /// 视图构造函数
        /// </summary>
        /// <param name="modelStyle">视图风格</param>
        public ModelItemView(TModelStyle modelStyle)
        {
            VisualItemNum = 0;
            ModelStyle = modelStyle;
            // The capacity is only a size hint; the list starts empty.
            ItemArray = new List<CustomGridItem>(KTemplateElemNum);

        }
        /// <summary>
        /// 添加模板项
        /// </summary>
        /// <param name="item">模板项内包含的数据</param>
        /// <param name="last">是否是最后一项</param>
        public void AddItemEntry(ItemViewModel item, bool last)
        {
            // The seventh and any later calls do nothing.
            if (VisualItemNum >= KTemplateElemNum)
            {
                return;
            }
            // ELeftUpStyle enlarges the first item and ERightUpStyle the second. The other styles
            // keep the item's own style.
            switch (ModelStyle)
            {
                case TModelStyle.ELeftUpStyle:
                    if (VisualItemNum == 0)
                    {
                        item.ItemStyle = TGridItemStyle.EDisplayMode282_282;
                    }
                    break;
                case TModelStyle.ERightUpStyle:
                    if (VisualItemNum == 1)
                    {
                        item.ItemStyle = TGridItemStyle.EDisplayMode282_282;
                    }
                    break;
                case TModelStyle.ELeftDownStyle:
                    break;
                default:
                    break;
            }
            // ItemArray must already hold at least VisualItemNum + 1 controls, or this index
            // throws.
            ItemArray[VisualItemNum].DataContext = item;
            ItemArray[VisualItemNum].Visibility = System.Windows.Visibility.Visible;
            VisualItemNum++;
        }
        /// <summary>
        /// 一个模板把可视的项数
        /// </summary>
        public int VisualItemNum { get; private set; }
        /// <summary>
        /// 模板样式
        /// </summary>
        public TModelStyle ModelStyle { get; private set; }
        /// <summary>
        /// 模板中包含的所有项控件数组
        /// </summary>
        public List<CustomGridItem> ItemArray { get; private set; }
    }
}
