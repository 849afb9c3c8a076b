/*
 * Declares the managed view of a COM component: IHtmlSnap, a dual interface whose many methods are
 * forwarded to the native object, and _IHtmlSnapEvents, an IDispatch-only interface with two
 * notification members. Neither interface has a managed body; with ComImport and InternalCall
 * methods, the runtime routes each call through the COM object that the interface is cast from.
 * The two delegates at the end copy the signatures of the two notification methods, so managed
 * handlers can be written for them. Strings cross as BSTRs, VARIANT results come back as object,
 * and flag-like options are passed as 32-bit ints.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

#pragma warning disable 1591

namespace HtmlSnap2 {

    #region Interfaces
    
    /// <summary>
    /// Because this interface is IDispatch-only, every call goes through IDispatch::Invoke with the
    /// DispId as the member identifier. The DispId values, not the declaration order, decide which
    /// member runs, so changing 1 or 2 would route a call to the other member.
    /// </summary>
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [Guid("91B46E87-4CBE-4C1D-BEAC-51342BE2B2E1")]
    [TypeLibType(TypeLibTypeFlags.FDispatchable)]
    [ComImport]
    public interface _IHtmlSnapEvents {
        /// <summary>
        /// The status text is marshalled as a BSTR, and the HTMLSNAPSTATUS code is passed by value
        /// as an enum beside it.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1)]
        void OnStatus([In][MarshalAs(UnmanagedType.BStr)] string strStatus, [In] HTMLSNAPSTATUS nCode);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(2)]
        void OnProgress([In] int nPos);
    }

    /// <summary>
    /// FDual lets this interface be called both through its vtable and through IDispatch. For
    /// vtable calls the declaration order fixes each method's slot, so inserting, removing or
    /// reordering members shifts every later slot and sends calls to the wrong native method. The
    /// DispIds only govern the late-bound path.
    /// </summary>
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    [Guid("7EFF9499-6361-4B45-8BAC-41BBABF5CA54")]
    [ComImport]
    public interface IHtmlSnap {
        /// <summary>
        /// None of these methods use PreserveSig, so the native HRESULT is hidden: a failure code
        /// is thrown as an exception, typically COMException, instead of being returned. Callers
        /// need try/catch around these calls.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1)]
        void SnapUrl([In][MarshalAs(UnmanagedType.BStr)] string strUrl, [In][MarshalAs(UnmanagedType.BStr)] string strPicFile);
        
        /// <summary>
        /// Options such as bRemainRatio are declared as int, so the value crosses unchanged as a
        /// 32-bit integer, without the conversion a bool parameter would get.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(2)]
        void GetThumbnailImage([In][MarshalAs(UnmanagedType.BStr)] string strInputFile, [In][MarshalAs(UnmanagedType.BStr)] string strOutputFile, [In] int cx, [In] int cy, [In] int bRemainRatio);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(3)]
        void SetCode([In][MarshalAs(UnmanagedType.BStr)] string strCode);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(4)]
        void SetAsync([In] int bAsync);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(5)]
        void SetTimeOut([In] int nTimeOut);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(6)]
        void SetDelayTime([In] int nDelayTime);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(7)]
        void WaitUntilDone([In] int nTimeOut);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(8)]
        void EnableActiveX([In] int bVal);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(9)]
        void EnableJava([In] int bVal);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(10)]
        void EnableScript([In] int bVal);
        
        /// <summary>
        /// UnmanagedType.Struct on an object return means the native result is a VARIANT. The
        /// runtime converts it to the matching managed type, so a SAFEARRAY inside it arrives as a
        /// managed array and the caller must cast the returned object.
        /// </summary>
        [return: MarshalAs(UnmanagedType.Struct)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(11)]
        object GetLinks();
        
        [return: MarshalAs(UnmanagedType.BStr)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(12)]
        string GetTitle();
        
        [return: MarshalAs(UnmanagedType.BStr)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(13)]
        string GetSource();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(14)]
        int GetPageRank([In][MarshalAs(UnmanagedType.BStr)] string strUrl);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(15)]
        void SetSnapDimension([In] int cx, [In] int cy);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(16)]
        void SetJPEGQuality([In] int nQuality);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(17)]
        void SnapHtmlString([In][MarshalAs(UnmanagedType.BStr)] string strHtml, [In][MarshalAs(UnmanagedType.BStr)] string strPicFile);
        
        [return: MarshalAs(UnmanagedType.Struct)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(18)]
        object GetFrames();
        
        /// <summary>
        /// The handle comes back as a plain int, not IntPtr. The caller must convert it, for
        /// example with new IntPtr(value), before passing it to APIs that take IntPtr.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(19)]
        int GetBitmapHandle();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(21)]
        int GetImageWidth();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(22)]
        int GetImageHeight();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(23)]
        void SetClipRect([In] int x, [In] int y, [In] int w, [In] int h);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(24)]
        void SaveImage([In][MarshalAs(UnmanagedType.BStr)] string strPicFile);
        
        [return: MarshalAs(UnmanagedType.BStr)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(25)]
        string GetText();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(26)]
        void SetPostData([In][MarshalAs(UnmanagedType.BStr)] string strData);
        
        [return: MarshalAs(UnmanagedType.BStr)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(27)]
        string GetCookie();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(28)]
        void SetCookie([In][MarshalAs(UnmanagedType.BStr)] string strUrl, [In][MarshalAs(UnmanagedType.BStr)] string strCookieName, [In][MarshalAs(UnmanagedType.BStr)] string strCookieValue);
        
        [return: MarshalAs(UnmanagedType.BStr)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(29)]
        string GetCookie2([In][MarshalAs(UnmanagedType.BStr)] string strUrl);
        
        /// <summary>
        /// MarshalAs IDispatch returns the native object as a late-bound COM object wrapped in a
        /// runtime callable wrapper. Callers cast it to a suitable interop interface or use
        /// dynamic, and the wrapper keeps the native reference alive until it is released or
        /// collected.
        /// </summary>
        [return: MarshalAs(UnmanagedType.IDispatch)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(30)]
        object GetHtmlDocument();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(31)]
        void ReSnap();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(32)]
        void EnableSnapDimensionAsImageSize([In] int bVal);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(33)]
        void MakeGrayImage([In][MarshalAs(UnmanagedType.BStr)] string strInputFile, [In][MarshalAs(UnmanagedType.BStr)] string strOutputFile, [In] int bGrayOrBW);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(34)]
        void Clear();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(35)]
        int GetErrorCode();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(36)]
        void SetTIFFEncoder([In] HTMLSNAPTIFFCOMPRESSION nCompression);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(37)]
        void SetThreshold([In] int nThreshold);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(38)]
        void ReduceColor([In][MarshalAs(UnmanagedType.BStr)] string strInputFile, [In][MarshalAs(UnmanagedType.BStr)] string strOutputFile, [In] int nMaxColor);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(39)]
        void SetForceSnap([In] int bForceSnap);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(40)]
        void SetDither([In] HTMLSNAPDITHER nDither);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(41)]
        void SaveWebPageToMHT([In][MarshalAs(UnmanagedType.BStr)] string strUrl, [In][MarshalAs(UnmanagedType.BStr)] string strMHT);
        
        /// <summary>
        /// A double maps to a COM double, so a fractional zoom ratio such as 1.25 passes without
        /// rounding.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(42)]
        void SetZoom([In] double fZoomRatio);
        
        /// <summary>
        /// This also returns a VARIANT. If it holds a byte SAFEARRAY, the caller gets a byte[]
        /// after casting the object; strFormat is passed through as a BSTR.
        /// </summary>
        [return: MarshalAs(UnmanagedType.Struct)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(43)]
        object GetImageBytes([In][MarshalAs(UnmanagedType.BStr)] string strFormat);
        
        [return: MarshalAs(UnmanagedType.Struct)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(44)]
        object GetThumbImageBytes([In][MarshalAs(UnmanagedType.BStr)] string strFormat, [In] int cx, [In] int cy, [In] int bRemainRatio);
        
        [return: MarshalAs(UnmanagedType.Struct)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(45)]
        object GetFramesEx();
        
        /// <summary>
        /// iFrame is passed as a plain int, and the result is marshalled like GetHtmlDocument's, as
        /// a late-bound IDispatch object.
        /// </summary>
        [return: MarshalAs(UnmanagedType.IDispatch)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(46)]
        object GetFrameHtmlDocument([In] int iFrame);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(47)]
        void SetDPI([In] int x, [In] int y);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(48)]
        void SetLogonUser([In][MarshalAs(UnmanagedType.BStr)] string strUser, [In][MarshalAs(UnmanagedType.BStr)] string strDomain, [In][MarshalAs(UnmanagedType.BStr)] string strPasswd);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(49)]
        void SetGIFOption([In] int bTrans, [In] int nColor);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(50)]
        void SetGIFOption2([In] int nColor);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(51)]
        void ConvertEMFToImage([In][MarshalAs(UnmanagedType.BStr)] string strMetaFile, [In][MarshalAs(UnmanagedType.BStr)] string strImageFile, [In] int nWidth, [In] int nHeight, [In] int nKeepRatio);
        
        /// <summary>
        /// pBrowser is marshalled as an IDispatch pointer, so whatever is passed must be exposable
        /// through IDispatch, such as the wrapper of an existing COM object.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(52)]
        void SnapWebBrowser([In][MarshalAs(UnmanagedType.IDispatch)] object pBrowser, [In][MarshalAs(UnmanagedType.BStr)] string strFile);
        
        /// <summary>
        /// This method takes the same IDispatch argument as SnapWebBrowser but returns an int
        /// instead of writing to a file path.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(53)]
        int SnapWebBrowserAsBitmap([In][MarshalAs(UnmanagedType.IDispatch)] object pBrowser);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(54)]
        void SetSnapUrlWorkingMode([In] int nMode);
    }
	
    #endregion
    
    #region Delegates
    
    /// <summary>
    /// ComVisible(false) keeps this delegate out of what is exposed to COM. Its parameter list
    /// copies OnProgress, so a handler of this type receives the same int argument.
    /// </summary>
    [ComVisible(false)]
    public delegate void _IHtmlSnapEvents_OnProgressEventHandler([In] int nPos);

    /// <summary>
    /// This delegate mirrors OnStatus, including the BSTR marshalling for strStatus, so a handler
    /// receives the status text as a managed string together with the enum code.
    /// </summary>
    [ComVisible(false)]
    public delegate void _IHtmlSnapEvents_OnStatusEventHandler([In][MarshalAs(UnmanagedType.BStr)] string strStatus, [In] HTMLSNAPSTATUS nCode);
    
    #endregion
}
