/*
 * The managed face of the component's outgoing _IHtmlSnapEvents: the two events a .NET caller
 * attaches to. ComEventInterface names the provider that turns each added handler into an advised
 * sink, so an add on the COM object creates _IHtmlSnapEvents_EventProvider over it.
 */
namespace HtmlSnap2
{
    using System.Runtime.InteropServices;
    
    
    [ComEventInterface(typeof(_IHtmlSnapEvents), typeof(_IHtmlSnapEvents_EventProvider))]
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    [ComVisible(false)]
    public interface _IHtmlSnapEvents_Event
    {
        
        event _IHtmlSnapEvents_OnStatusEventHandler OnStatus;
        
        event _IHtmlSnapEvents_OnProgressEventHandler OnProgress;
    }
}
