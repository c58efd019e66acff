using SeldaDex._0.EnumLib;

namespace SeldaDex._0.Model
{
  /// <summary>
  /// Plain data for one slideshow entry, holding both the image link and the target the tap
  /// navigates to.
  /// </summary>
  public  class ADModel
    {
        /// <summary>
        /// 幻灯片图片
        /// </summary>
        public string  ImageURL {get;set;}

        /// <summary>
        /// 幻灯片链接
        /// </summary>
        public string Link { get; set; }
        /// <summary>
        /// 幻灯片ID
        /// </summary>
        public string ID { get; set; }
        /// <summary>
        /// 幻灯片类型
        /// </summary>
        public ADType Type { get; set; }
        /// <summary>
        /// 导航连接地址
        /// </summary>
        public string URL { get; set; }
        /// <summary>
        /// 导航文字
        /// </summary>
        public string Text { get; set; }
        /// <summary>
        /// 导航需要的用户名
        /// </summary>
        public string UserName { get; set; }
        /// <summary>
        /// 导航需要的密码
        /// </summary>
        public string Password { get; set; }
    }
}
