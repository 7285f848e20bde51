namespace Utils
{
    /// <summary>
    /// The colours of the game's button backgrounds (ImageUtil.GetButtonImage).
    /// </summary>
    public enum ButtonImageType
    {
        ORANGE
    }
}
