namespace LostInBardo
{
    /// <summary>
    /// Something whose audio FadeInOut fades: Fade takes a 0..1 volume factor, and
    /// OnFadeOutComplete is called once a fade out has finished.
    /// </summary>
    public interface IFadeable
    {
        float Fade { set; }

        void OnFadeOutComplete();
    }
}
