namespace SPSIN
{
    /// <summary>
    /// Base of the plug-ins that a web feature registers to rewrite what SPSIN writes into a page
    /// </summary>
    public class SINCycleReceiver
    {
        /// <summary>
        /// Called after all resources are processed; the string returned becomes the output
        /// </summary>
        public virtual string AfterProcessingComplete(SINCycleContext context, string Output)
        {
            return Output;
        }
    }
}
