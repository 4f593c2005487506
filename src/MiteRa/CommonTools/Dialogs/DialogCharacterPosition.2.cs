namespace MiteRa.CommonTools.Dialogs
{
    public enum DialogCharacterPosition
    {
        /// <summary>
        /// Auto leaves the side choice to the dialog system.
        /// </summary>
        Auto, Left, Right
    }
}
