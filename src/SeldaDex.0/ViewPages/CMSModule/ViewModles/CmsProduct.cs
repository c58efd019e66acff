/*
 * Product models for the CMS list. IsMultiLeveled marks a product whose children are sub-products.
 * CmsMultProduct is such a child: it is flagged IsMultiChild and carries the ParentId used in its
 * file requests. Only DataMember members are kept when these objects are serialized.
 */
using System.Runtime.Serialization;
namespace SeldaDex._0.ViewPages.CMSModule.ViewModles
{
    [DataContract]
    [KnownType(typeof(CmsProduct))]
    public class CmsProduct : CmsResDataModel
    {
        [DataMember]
        public bool IsMultiLeveled;

        public CmsProduct() : base (TCmsResType.EProduct)
        {
            IsMultiChild = false;
            IsMultiLeveled = false;
        }

        [DataMember]
        public bool IsMultiChild { set; get; }
    }
    [DataContract]
    [KnownType(typeof(CmsMultProduct))]
    public class CmsMultProduct : CmsProduct
    {
        [DataMember]
        public string ParentId;

        public CmsMultProduct()
        {
            // The base constructor first sets IsMultiChild false; this line then turns it on.
            IsMultiChild = true;
        }
    }
}
