/*
 * Plain data holder for one recommended app: its id, name, memo text and image string.
 */
using System;

namespace SeldaDex._0.Model
{
    public class RecommendModel
    {
        public String AppUID
        { get; set; }

        public String AppName
        { get; set; }

        public String AppMemo
        { get; set; }

        public String AppImage
        { get; set; }
    }
}
