/*
 * Lists property value types. Some members carry a Description label; String is labelled Text and
 * Enum is labelled Type. Inserting or reordering members shifts the numeric values of later ones.
 */
namespace Welrodex.App.Model
{
    public enum PropertyType
    {
        [System.ComponentModel.Description("Text")]
        String,
        Integer,
        Money,
        [System.ComponentModel.Description("Address")]
        Address,
        [System.ComponentModel.Description("Whitelisted address")]
        RestrictedAddress,
        [System.ComponentModel.Description("Type")]
        Enum,
        Float,
        Date,
        Image,
        Blob,
        [System.ComponentModel.Description("Yes / no")]
        Boolean,
        /// <summary>
        /// AddressInfo shares the label Address with the Address member, so the label alone cannot
        /// tell the two apart.
        /// </summary>
        [System.ComponentModel.Description("Address")]
        AddressInfo,
        [System.ComponentModel.Description("Name, email and address")]
        AddressAndPersonInfo,
        [System.ComponentModel.Description("Other flow id")]
        Fk,
        Timestamp,
        MerkleTree
    }
}
