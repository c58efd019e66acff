/*
 * Declares a contract exposing one settable ModelItemView.
 */
using SeldaDex._0.ViewModels;

namespace SeldaDex._0.InterFace
{
    public interface ModelInterface
    {
        ModelItemView ModelView { get; set; }
    }
}
