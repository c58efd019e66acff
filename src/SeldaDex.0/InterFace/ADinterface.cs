/*
 * Declares an ad container contract for adding ADModel items, with a settable Count.
 */
using SeldaDex._0.Model;

namespace SeldaDex._0.InterFace
{
    public interface ADinterface
    {
        void Add(ADModel model);
        int Count { get; set; }
        void StartTime();
        void LoadError();
    }
}
