namespace SPSIN
{
    /// <summary>
    /// The processing cycle of one page that the cycle receivers are called for
    /// </summary>
    public class SINCycleContext
    {
    }
}
