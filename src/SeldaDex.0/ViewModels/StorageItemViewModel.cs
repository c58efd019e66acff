/*
 * Marks a list item as backed by local storage. DataMode always reports EStorage and ignores
 * assignments, and Path holds the item's location.
 */
using Microsoft.Xna.Framework.Media;
using Microsoft.Phone.Controls;
using System.IO;
using System.IO.IsolatedStorage;
using SeldaDex._0.InterFace;
using SeldaDex._0.EnumLib;

namespace SeldaDex._0.ViewModels
{
    public class StorageItemViewModel : ItemViewModel, IStorageTask
    {
        public override TDataMode DataMode
        {
            get { return TDataMode.EStorage; }
            // The empty setter keeps the mode fixed whatever is assigned.
            set { }
        }

        public string Path { get; set; }
    }
}
