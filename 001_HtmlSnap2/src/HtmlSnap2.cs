/*
 * Exposes a COM page-rendering component to .NET: CHtmlSnapClass has no .NET bodies, and each call
 * goes to the native object by its dispatch ID. Setters such as SetSnapDimension, SetTimeOut or
 * SetAsync return nothing, and readers such as GetTitle, GetImageWidth or SaveImage take no page
 * or image argument, so both work on state kept inside the component between calls. Status and
 * progress notifications leave the component through a connection point and reach
 * _IHtmlSnapEvents_SinkHelper objects. The event provider advises one helper per added handler and
 * unadvises it on removal. The enums give the integer codes that cross the boundary.
 */
namespace HtmlSnap2
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;
    
    
    /// <summary>
    /// ComImport makes "new CHtmlSnapClass()" create the registered native COM object.
    /// ComSourceInterfaces names the outgoing event interface, which is what lets C# code attach to
    /// OnStatus and OnProgress with +=.
    /// </summary>
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    [Guid("ADF55FB4-E4A0-47C8-A7B4-89C7328A9AB5")]
    [ComSourceInterfaces("HtmlSnap2._IHtmlSnapEvents\0\0")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComImport()]
    public class CHtmlSnapClass : IHtmlSnap, CHtmlSnap, _IHtmlSnapEvents_Event
    {
        
        /// <summary>
        /// The BStr marshalling turns each .NET string into a COM BSTR for the call; the rendered
        /// picture is written to strPicFile.
        /// </summary>
        [DispId(1)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void SnapUrl([In()] [MarshalAs(UnmanagedType.BStr)] string strUrl, [In()] [MarshalAs(UnmanagedType.BStr)] string strPicFile);
        
        /// <summary>
        /// cx, cy and the flag bRemainRatio are plain 32-bit ints, not bool, so no bool conversion
        /// happens on the .NET side and the caller passes the integer itself.
        /// </summary>
        [DispId(2)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void GetThumbnailImage([In()] [MarshalAs(UnmanagedType.BStr)] string strInputFile, [In()] [MarshalAs(UnmanagedType.BStr)] string strOutputFile, [In()] int cx, [In()] int cy, [In()] int bRemainRatio);
        
        [DispId(3)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void SetCode([In()] [MarshalAs(UnmanagedType.BStr)] string strCode);
        
        [DispId(4)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void SetAsync([In()] int bAsync);
        
        [DispId(5)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void SetTimeOut([In()] int nTimeOut);
        
        [DispId(6)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void SetDelayTime([In()] int nDelayTime);
        
        [DispId(7)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void WaitUntilDone([In()] int nTimeOut);
        
        [DispId(8)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void EnableActiveX([In()] int bVal);
        
        [DispId(9)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void EnableJava([In()] int bVal);
        
        [DispId(10)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void EnableScript([In()] int bVal);
        
        /// <summary>
        /// A Struct return is a COM VARIANT, so the returned object is whatever the variant held,
        /// and the caller must check its runtime type before casting it.
        /// </summary>
        [DispId(11)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Struct)]
        public virtual extern object GetLinks();
        
        [DispId(12)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string GetTitle();
        
        [DispId(13)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string GetSource();
        
        [DispId(14)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern int GetPageRank([In()] [MarshalAs(UnmanagedType.BStr)] string strUrl);
        
        [DispId(15)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void SetSnapDimension([In()] int cx, [In()] int cy);
        
        [DispId(16)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void SetJPEGQuality([In()] int nQuality);
        
        [DispId(17)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void SnapHtmlString([In()] [MarshalAs(UnmanagedType.BStr)] string strHtml, [In()] [MarshalAs(UnmanagedType.BStr)] string strPicFile);
        
        [DispId(18)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Struct)]
        public virtual extern object GetFrames();
        
        /// <summary>
        /// The handle comes back as a 32-bit int, not an IntPtr.
        /// </summary>
        [DispId(19)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern int GetBitmapHandle();

        /// <summary>
        /// Width and height are read from the image kept after the last snap.
        /// </summary>
        [DispId(21)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern int GetImageWidth();

        [DispId(22)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern int GetImageHeight();

        /// <summary>
        /// Four ints give the rectangle as x, y, width and height in that order.
        /// </summary>
        [DispId(23)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void SetClipRect([In()] int x, [In()] int y, [In()] int w, [In()] int h);
        
        [DispId(24)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void SaveImage([In()] [MarshalAs(UnmanagedType.BStr)] string strPicFile);
        
        [DispId(25)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string GetText();
        
        [DispId(26)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void SetPostData([In()] [MarshalAs(UnmanagedType.BStr)] string strData);
        
        [DispId(27)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string GetCookie();
        
        [DispId(28)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void SetCookie([In()] [MarshalAs(UnmanagedType.BStr)] string strUrl, [In()] [MarshalAs(UnmanagedType.BStr)] string strCookieName, [In()] [MarshalAs(UnmanagedType.BStr)] string strCookieValue);
        
        [DispId(29)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string GetCookie2([In()] [MarshalAs(UnmanagedType.BStr)] string strUrl);
        
        /// <summary>
        /// The IDispatch return comes back as a plain object, so its members can only be reached
        /// through late binding or a cast to a COM interface.
        /// </summary>
        [DispId(30)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        public virtual extern object GetHtmlDocument();
        
        [DispId(31)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void ReSnap();
        
        [DispId(32)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void EnableSnapDimensionAsImageSize([In()] int bVal);
        
        [DispId(33)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void MakeGrayImage([In()] [MarshalAs(UnmanagedType.BStr)] string strInputFile, [In()] [MarshalAs(UnmanagedType.BStr)] string strOutputFile, [In()] int bGrayOrBW);
        
        [DispId(34)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void Clear();
        
        [DispId(35)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern int GetErrorCode();
        
        /// <summary>
        /// The enum is passed as its underlying int, so the numbers in HTMLSNAPTIFFCOMPRESSION are
        /// what the component receives.
        /// </summary>
        [DispId(36)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void SetTIFFEncoder([In()] HTMLSNAPTIFFCOMPRESSION nCompression);
        
        [DispId(37)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void SetThreshold([In()] int nThreshold);
        
        [DispId(38)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void ReduceColor([In()] [MarshalAs(UnmanagedType.BStr)] string strInputFile, [In()] [MarshalAs(UnmanagedType.BStr)] string strOutputFile, [In()] int nMaxColor);
        
        [DispId(39)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void SetForceSnap([In()] int bForceSnap);
        
        [DispId(40)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void SetDither([In()] HTMLSNAPDITHER nDither);
        
        [DispId(41)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void SaveWebPageToMHT([In()] [MarshalAs(UnmanagedType.BStr)] string strUrl, [In()] [MarshalAs(UnmanagedType.BStr)] string strMHT);
        
        /// <summary>
        /// The only method here that takes a floating-point value; the ratio is passed as a double.
        /// </summary>
        [DispId(42)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void SetZoom([In()] double fZoomRatio);
        
        /// <summary>
        /// Like GetLinks, the bytes come back inside a VARIANT typed as object and need a runtime
        /// type check before use.
        /// </summary>
        [DispId(43)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Struct)]
        public virtual extern object GetImageBytes([In()] [MarshalAs(UnmanagedType.BStr)] string strFormat);
        
        /// <summary>
        /// Combines the sizing arguments of GetThumbnailImage with the in-memory return of
        /// GetImageBytes, so no output file is written by this call.
        /// </summary>
        [DispId(44)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Struct)]
        public virtual extern object GetThumbImageBytes([In()] [MarshalAs(UnmanagedType.BStr)] string strFormat, [In()] int cx, [In()] int cy, [In()] int bRemainRatio);
        
        [DispId(45)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Struct)]
        public virtual extern object GetFramesEx();
        
        /// <summary>
        /// iFrame is a plain int index and the result is an IDispatch object, as with
        /// GetHtmlDocument.
        /// </summary>
        [DispId(46)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        public virtual extern object GetFrameHtmlDocument([In()] int iFrame);
        
        [DispId(47)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void SetDPI([In()] int x, [In()] int y);
        
        [DispId(48)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void SetLogonUser([In()] [MarshalAs(UnmanagedType.BStr)] string strUser, [In()] [MarshalAs(UnmanagedType.BStr)] string strDomain, [In()] [MarshalAs(UnmanagedType.BStr)] string strPasswd);
        
        [DispId(49)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void SetGIFOption([In()] int bTrans, [In()] int nColor);
        
        [DispId(50)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void SetGIFOption2([In()] int nColor);
        
        [DispId(51)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void ConvertEMFToImage([In()] [MarshalAs(UnmanagedType.BStr)] string strMetaFile, [In()] [MarshalAs(UnmanagedType.BStr)] string strImageFile, [In()] int nWidth, [In()] int nHeight, [In()] int nKeepRatio);
        
        /// <summary>
        /// Any COM object that exposes IDispatch can be passed as pBrowser; it is handed through
        /// without a .NET type check.
        /// </summary>
        [DispId(52)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void SnapWebBrowser([In()] [MarshalAs(UnmanagedType.IDispatch)] object pBrowser, [In()] [MarshalAs(UnmanagedType.BStr)] string strFile);
        
        /// <summary>
        /// Returns a handle as an int, like GetBitmapHandle, instead of writing a file.
        /// </summary>
        [DispId(53)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern int SnapWebBrowserAsBitmap([In()] [MarshalAs(UnmanagedType.IDispatch)] object pBrowser);
        
        [DispId(54)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void SetSnapUrlWorkingMode([In()] int nMode);
        
        public virtual extern event _IHtmlSnapEvents_OnStatusEventHandler OnStatus;
        
        public virtual extern event _IHtmlSnapEvents_OnProgressEventHandler OnProgress;
    }
    
    /// <summary>
    /// One instance is created per added handler, and only one of its two delegate fields is set.
    /// The component calls both methods on every advised sink, so each method drops events for
    /// which its delegate is null.
    /// </summary>
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    [ClassInterface(ClassInterfaceType.None)]
    public sealed class _IHtmlSnapEvents_SinkHelper : _IHtmlSnapEvents
    {
        
        public _IHtmlSnapEvents_OnStatusEventHandler m_OnStatusDelegate;
        
        public _IHtmlSnapEvents_OnProgressEventHandler m_OnProgressDelegate;
        
        /// <summary>
        /// The cookie returned by Advise; Unadvise needs exactly this value to detach the sink
        /// later.
        /// </summary>
        public int m_dwCookie;
        
        internal _IHtmlSnapEvents_SinkHelper()
        {
            this.m_dwCookie = 0;
            this.m_OnStatusDelegate = null;
            this.m_OnProgressDelegate = null;
        }
        
        /// <summary>
        /// A sink created for OnProgress still gets OnStatus calls with a null status delegate, and
        /// this check drops them.
        /// </summary>
        public void OnStatus(string text, HTMLSNAPSTATUS status)
        {
            if ((this.m_OnStatusDelegate != null))
            {
                this.m_OnStatusDelegate(text, status);
            }
        }
        
        /// <summary>
        /// Mirror of OnStatus for progress values; sinks created for OnStatus ignore them here.
        /// </summary>
        public void OnProgress(int progress)
        {
            if ((this.m_OnProgressDelegate != null))
            {
                this.m_OnProgressDelegate(progress);
            }
        }
    }
    
    internal sealed partial class _IHtmlSnapEvents_EventProvider : _IHtmlSnapEvents_Event, System.IDisposable
    {
        
        /// <summary>
        /// Supplied by the constructor and used only in Init to find the event connection point.
        /// </summary>
        private IConnectionPointContainer m_ConnectionPointContainer;
        
        /// <summary>
        /// Holds every advised sink so that remove can find its cookie; it is null before the first
        /// add and again after the last remove.
        /// </summary>
        private System.Collections.ArrayList m_aEventSinkHelpers;
        
        /// <summary>
        /// Null means not connected; both add accessors test it to decide whether Init must run.
        /// </summary>
        private IConnectionPoint m_ConnectionPoint;
        
        /// <summary>
        /// Runs lazily from the first add, and again after the last remove has reset the fields. It
        /// looks up the connection point and starts an empty sink list.
        /// </summary>
        private void Init()
        {
            IConnectionPoint pConnectionPoint = null;
            // These bytes are passed as the interface ID to FindConnectionPoint, which selects the
            // event interface the sinks implement.
            System.Guid tmpGuid = new System.Guid(new byte[] {
                        135,
                        110,
                        180,
                        145,
                        190,
                        76,
                        29,
                        76,
                        190,
                        172,
                        81,
                        52,
                        43,
                        226,
                        178,
                        225});
            this.m_ConnectionPointContainer.FindConnectionPoint(ref tmpGuid, out pConnectionPoint);
            this.m_ConnectionPoint = pConnectionPoint;
            // A fresh list is made each time Init runs, so sinks from an earlier connection are
            // never mixed into a new one.
            this.m_aEventSinkHelpers = new System.Collections.ArrayList();
        }
        
        public event _IHtmlSnapEvents_OnStatusEventHandler OnStatus
        {
            add
            {
                // The lock keeps the lazy Init, Advise and the list update together, so two
                // threads adding at once cannot both run Init or lose a sink.
                lock (this)
                {
                    if ((this.m_ConnectionPoint == null))
                    {
                        this.Init();
                    }
                    _IHtmlSnapEvents_SinkHelper tmpSink = new _IHtmlSnapEvents_SinkHelper();
                    int cookie = 0;
                    // Advise happens before the delegate is stored. An event that arrives in
                    // between reaches a sink with a null delegate, and the helper's null check
                    // drops it.
                    this.m_ConnectionPoint.Advise(tmpSink, out cookie);
                    tmpSink.m_dwCookie = cookie;
                    tmpSink.m_OnStatusDelegate = value;
                    this.m_aEventSinkHelpers.Add(tmpSink);
                }
            }
            remove
            {
                lock (this)
                {
                    // A null list means nothing was added yet, or every handler was already
                    // removed, so there is nothing to unadvise.
                    if ((this.m_aEventSinkHelpers == null))
                    {
                        return;
                    }
                    int helperIndex = 0;
                    int numHelpers = this.m_aEventSinkHelpers.Count;
                    while ((helperIndex < numHelpers))
                    {
                        _IHtmlSnapEvents_SinkHelper helper = ((_IHtmlSnapEvents_SinkHelper)(this.m_aEventSinkHelpers[helperIndex]));
                        // Delegate Equals matches on the same target and method. Only the first
                        // match is removed, so a handler added twice needs two removes.
                        if (((helper.m_OnStatusDelegate != null) 
                                    && helper.m_OnStatusDelegate.Equals(value)))
                        {
                            this.m_aEventSinkHelpers.RemoveAt(helperIndex);
                            this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            // numHelpers is the count taken before RemoveAt, so 1 means the list
                            // is now empty. With one status and one progress handler, removing the
                            // status one sees 2 and keeps the connection; removing the progress
                            // one then sees 1 and releases it.
                            if ((numHelpers == 1))
                            {
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                // Nulling both fields makes the next add run Init and fetch a new
                                // connection point.
                                this.m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                        helperIndex = (helperIndex + 1);
                    }
                }
            }
        }
        
        /// <summary>
        /// Same steps as OnStatus, but the new sink carries only a progress delegate. Both events
        /// share one list and one connection point, so the connection stays open while any handler
        /// of either kind remains.
        /// </summary>
        public event _IHtmlSnapEvents_OnProgressEventHandler OnProgress
        {
            add
            {
                lock (this)
                {
                    if ((this.m_ConnectionPoint == null))
                    {
                        this.Init();
                    }
                    _IHtmlSnapEvents_SinkHelper tmpSink = new _IHtmlSnapEvents_SinkHelper();
                    int cookie = 0;
                    this.m_ConnectionPoint.Advise(tmpSink, out cookie);
                    tmpSink.m_dwCookie = cookie;
                    tmpSink.m_OnProgressDelegate = value;
                    this.m_aEventSinkHelpers.Add(tmpSink);
                }
            }
            remove
            {
                lock (this)
                {
                    if ((this.m_aEventSinkHelpers == null))
                    {
                        return;
                    }
                    int helperIndex = 0;
                    int numHelpers = this.m_aEventSinkHelpers.Count;
                    while ((helperIndex < numHelpers))
                    {
                        _IHtmlSnapEvents_SinkHelper helper = ((_IHtmlSnapEvents_SinkHelper)(this.m_aEventSinkHelpers[helperIndex]));
                        if (((helper.m_OnProgressDelegate != null) 
                                    && helper.m_OnProgressDelegate.Equals(value)))
                        {
                            this.m_aEventSinkHelpers.RemoveAt(helperIndex);
                            this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            // As in OnStatus, the count before removal decides whether this was
                            // the last sink of either kind.
                            if ((numHelpers == 1))
                            {
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                        helperIndex = (helperIndex + 1);
                    }
                }
            }
        }
        
        /// <summary>
        /// The cast asks the COM object for IConnectionPointContainer and throws
        /// InvalidCastException if it does not support it. No connection is made until the first
        /// handler is added.
        /// </summary>
        public _IHtmlSnapEvents_EventProvider(object container)
        {
            this.m_ConnectionPointContainer = ((IConnectionPointContainer)(container));
        }
        
        /// <summary>
        /// After ReleaseSinks, SuppressFinalize tells the runtime that this instance needs no
        /// finalizer run.
        /// </summary>
        public void Dispose()
        {
            this.ReleaseSinks();
            System.GC.SuppressFinalize(this);
        }
    }
    
    /// <summary>
    /// These values reach OnStatus handlers as the status argument. ERR_NONE is 0, ERR_FINISH is 1,
    /// and the other members are negative, so a test for status &lt; 0 separates them.
    /// </summary>
    public enum HTMLSNAPSTATUS
    {
        ERR_FINISH = 1,
        ERR_NONE = 0,
        ERR_SNAPHTML = -1,
        ERR_SAVEFILE = -2,
        ERR_NAVIGATE = -3,
        ERR_TIMEOUT = -4,
    }
    
    /// <summary>
    /// Passed to SetTIFFEncoder as the raw ints, so renumbering a member changes what the component
    /// receives.
    /// </summary>
    public enum HTMLSNAPTIFFCOMPRESSION
    {
        TIFF_LZW = 0,
        TIFF_CCITT3 = 1,
        TIFF_CCITT4 = 2,
        TIFF_RLE = 3,
        TIFF_NONE = 4,
    }
    
    /// <summary>
    /// Passed to SetDither as the raw ints; the values must stay as listed for the component to
    /// read them the same way.
    /// </summary>
    public enum HTMLSNAPDITHER
    {
        DITHER_NONE = 0,
        DITHER_FLOYD = 1,
        DITHER_ORDERED = 2,
    }

}
