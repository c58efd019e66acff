/*
 * Wraps a decode task in original-image mode and tags it with the index that orders the image
 * cache.
 */
using SeldaDex._0.InterFace;

namespace SeldaDex._0.EngineLib
{
    public class CacheTaskEntry:TaskEntry
    {
        public CacheTaskEntry(SeldaDex._0.InterFace.IDecodeTask task, int index)
            :base(task,TDecodeMode.EOrignMode)
        {
            this.TaskEntryIndex = index;
        }

        public int TaskEntryIndex
        { get; private set; }
    }
}
