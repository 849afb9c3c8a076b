/*
 * The part of the event provider that lets go of the component: Dispose calls ReleaseSinks.
 */
namespace HtmlSnap2
{
    
    
    internal sealed partial class _IHtmlSnapEvents_EventProvider
    {
        
        /// <summary>
        /// Unadvises every sink still held and releases the connection point, as removing the last
        /// handler does; the next add runs Init again. Nothing happens if no handler was added.
        /// </summary>
        private void ReleaseSinks()
        {
            lock (this)
            {
                if ((this.m_ConnectionPoint == null))
                {
                    return;
                }
                foreach (_IHtmlSnapEvents_SinkHelper helper in this.m_aEventSinkHelpers)
                {
                    this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                }
                System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                this.m_ConnectionPoint = null;
                this.m_aEventSinkHelpers = null;
            }
        }
    }
}
