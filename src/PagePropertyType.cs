/*
 * Lists page property kinds; only OtherProperty carries a Description label.
 */
namespace Welrodex.App.Model
{
    public enum PagePropertyType
    {
        Flow,
        Session,
        Url,
        Wallet,
        Welrodex,
        [System.ComponentModel.Description("Other property")]
        OtherProperty,
    }
}
