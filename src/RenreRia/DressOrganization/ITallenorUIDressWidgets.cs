namespace RenreRia.DressOrganization
{
    /// <summary>
    /// The ui widget which shows a dress category.
    /// </summary>
    public interface ITallenorUIDressCategoryWidget
    {
        bool Selected { get; set; }
    }

    /// <summary>
    /// The ui widget which shows a dress icon item.
    /// </summary>
    public interface ITallenorUIDressIconWidget
    {
        /// <summary>
        /// A dress icon carries two separate flags, Selected and IsNew.
        /// </summary>
        bool Selected { get; set; }

        bool IsNew { get; set; }
    }
}
