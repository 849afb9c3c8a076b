/*
 * The interface a caller types the component by: its methods (IHtmlSnap) and its events
 * (_IHtmlSnapEvents_Event). CoClass lets "new CHtmlSnap()" create CHtmlSnapClass.
 */
namespace HtmlSnap2
{
    using System.Runtime.InteropServices;
    
    
    [Guid("7EFF9499-6361-4B45-8BAC-41BBABF5CA54")]
    [CoClass(typeof(CHtmlSnapClass))]
    [ComImport()]
    public interface CHtmlSnap : IHtmlSnap, _IHtmlSnapEvents_Event
    {
    }
}
