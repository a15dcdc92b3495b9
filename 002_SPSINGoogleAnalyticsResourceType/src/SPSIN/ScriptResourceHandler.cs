namespace SPSIN
{
    /// <summary>
    /// Base of the handlers that turn a resource into the markup that a page gets
    /// </summary>
    public abstract class ScriptResourceHandler
    {
        /// <summary>
        /// Gets the scripts relevant to this resource handler
        /// </summary>
        /// <param name="context">The SPSIN context retrieved from this resource</param>
        public abstract string GetResourceString(SPSINContext context);
    }
}
