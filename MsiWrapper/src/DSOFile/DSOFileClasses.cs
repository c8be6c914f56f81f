/*
 * Declares COM interop bindings that let managed code open a file's OLE document properties, read
 * and edit summary fields, and list, add or remove custom properties. Each interface is marked
 * ComImport with a fixed Guid, so the runtime routes calls to the COM server by that identifier
 * and by each member's DispId; no managed code runs behind any member. OleDocumentPropertiesClass
 * is the creatable class, and its extern methods repeat the DispIds of _OleDocumentProperties, so
 * a call through the class or through the interface reaches the same COM member. Open is the only
 * member here that takes a file path, while Save and Close take no path and act on whatever Open
 * bound.
 */
namespace DSOFile {
    using System;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Runtime.CompilerServices;
    using System.Security.Permissions;
    
    
    /// <summary>
    /// The Guid must match the server's interface identifier. ComImport interfaces default to dual
    /// binding, so vtable calls follow declaration order; renaming a member is harmless, but
    /// reordering members or changing the Guid breaks the binding.
    /// </summary>
    [TypeLibType(((short)(4304)))]
    [ComImport()]
    [Guid("E3CA1CF6-E1B9-4BC4-92ED-6DD5C7E97D21")]
    [DefaultMember("Name")]
    [ComVisible(true)]
    public interface _OleDocumentProperties {
        
        /// <summary>
        /// ReadOnly defaults to false and Options defaults to the zero OpenOptions value when
        /// omitted. The path is marshalled as a COM BSTR.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(65537)]
        void Open([In, MarshalAs(UnmanagedType.BStr)] string sFileName, [In, Optional, DefaultParameterValue(false)] bool ReadOnly, [In, Optional, DefaultParameterValue(((OpenOptions)(0)))] OpenOptions Options);
        
        /// <summary>
        /// SaveBeforeClose is optional and defaults to false when the caller leaves it out.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(65538)]
        void Close([In, Optional, DefaultParameterValue(false)] bool SaveBeforeClose);
        
        /// <summary>
        /// Takes no arguments, so it works on the document bound by the earlier Open call.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(65541)]
        void Save();
    }
    
    /// <summary>
    /// DefaultMember Value lines up with DispId 0 on get_Value and set_Value below, so late-bound
    /// callers that use the object without naming a member reach Value.
    /// </summary>
    [Guid("F7906691-CE4A-4281-9A4A-3BA9EE024656")]
    [DefaultMember("Value")]
    [ComVisible(true)]
    [TypeLibType(((short)(4288)))]
    [ComImport()]
    public interface CustomProperty {
        
        /// <summary>
        /// Only a getter is declared, so a property's name cannot be changed through this
        /// interface.
        /// </summary>
        [DispId(262145)]
        string Name {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(262145)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
        
        /// <summary>
        /// Read-only. The COM value is surfaced as the PropertyType enum.
        /// </summary>
        [DispId(262146)]
        PropertyType Type {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(262146)]
            get;
        }
        
        /// <summary>
        /// Value is declared as a pair of SpecialName methods rather than a C# property.
        /// UnmanagedType.Struct marshals the object as a VARIANT, so strings, numbers, dates and
        /// booleans all pass through the same slot.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [SpecialName()]
        [DispId(0)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object get_Value();
        
        /// <summary>
        /// The new value is passed by ref as a VARIANT, so callers must pass a variable, not a
        /// literal or an expression.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [SpecialName()]
        [DispId(0)]
        void set_Value([In, MarshalAs(UnmanagedType.Struct)] ref object pvValue);
        
        /// <summary>
        /// Takes no arguments; it acts on the property object it is called on.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(262147)]
        void Remove();
    }
    
    /// <summary>
    /// Extends IEnumerable so the collection can be walked with foreach through the GetEnumerator
    /// member below.
    /// </summary>
    [Guid("0203DAA6-BB26-4C87-BB62-2DEC5467B4AB")]
    [ComVisible(true)]
    [TypeLibType(((short)(4288)))]
    [ComImport()]
    public interface CustomProperties : System.Collections.IEnumerable {
        
        /// <summary>
        /// Read-only. Only a getter is declared.
        /// </summary>
        [DispId(196609)]
        int Count {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
            [DispId(196609)]
            get;
        }
        
        /// <summary>
        /// Adds a property under sPropName and returns a CustomProperty for it. The value goes by
        /// ref as a VARIANT, so the argument must be a variable.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(196610)]
        CustomProperty Add([In, MarshalAs(UnmanagedType.BStr)] string sPropName, [In, MarshalAs(UnmanagedType.Struct)] ref object Value);
        
        /// <summary>
        /// The key is an object marshalled as a VARIANT, so the COM server decides how it is
        /// matched. DispId 0 makes this indexer the collection's default member.
        /// </summary>
        [DispId(0)]
        CustomProperty this[[In, MarshalAs(UnmanagedType.Struct)] object Index] {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        
        /// <summary>
        /// DispId -4 is the standard COM new-enum member. The `new` modifier hides
        /// IEnumerable.GetEnumerator, so foreach binds to this declaration, and the runtime wraps
        /// the server's enumerator as an IEnumerator.
        /// </summary>
        [DispId(-4)]
        [TypeLibFunc(((short)(1)))]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        new System.Collections.IEnumerator GetEnumerator();
    }
    
    /// <summary>
    /// Members with only a getter are read-only through this interface. Members that also declare a
    /// setter can be written back.
    /// </summary>
    [Guid("1E026869-9BC7-45BE-BB56-458312559391")]
    [TypeLibType(((short)(4288)))]
    [ComVisible(true)]
    [ComImport()]
    public interface SummaryProperties {
        
        /// <summary>
        /// String getters and setters both use BStr marshalling, and each accessor repeats its
        /// property's DispId so late-bound calls reach the same member.
        /// </summary>
        [DispId(131073)]
        string Title {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(131073)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(131073)]
            [param: In()]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }
        
        [DispId(131074)]
        string Subject {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(131074)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(131074)]
            [param: In()]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }
        
        [DispId(131075)]
        string Author {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(131075)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(131075)]
            [param: In()]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }
        
        [DispId(131076)]
        string Keywords {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(131076)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(131076)]
            [param: In()]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }
        
        [DispId(131077)]
        string Comments {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(131077)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(131077)]
            [param: In()]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }
        
        /// <summary>
        /// Template declares only a getter, unlike the neighbouring string fields, so it cannot be
        /// assigned here.
        /// </summary>
        [DispId(131078)]
        string Template {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(131078)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
        
        /// <summary>
        /// LastSavedBy and RevisionNumber are writable strings, marshalled the same way as Title.
        /// </summary>
        [DispId(131079)]
        string LastSavedBy {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(131079)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(131079)]
            [param: In()]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }
        
        [DispId(131080)]
        string RevisionNumber {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(131080)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(131080)]
            [param: In()]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }
        
        /// <summary>
        /// A plain int with default marshalling and no setter.
        /// </summary>
        [DispId(131081)]
        int TotalEditTime {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(131081)]
            get;
        }
        
        /// <summary>
        /// The date fields are typed object and marshalled from a VARIANT, not declared as
        /// DateTime. Callers must convert the returned value themselves.
        /// </summary>
        [DispId(131082)]
        object DateLastPrinted {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(131082)]
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
        }
        
        [DispId(131083)]
        object DateCreated {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(131083)]
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
        }
        
        [DispId(131084)]
        object DateLastSaved {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(131084)]
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
        }
        
        [DispId(131085)]
        int PageCount {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(131085)]
            get;
        }
        
        /// <summary>
        /// WordCount is the only count in this interface with a setter. PageCount, CharacterCount
        /// and the other counts are read-only.
        /// </summary>
        [DispId(131086)]
        int WordCount {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(131086)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(131086)]
            [param: In()]
            set;
        }
        
        [DispId(131087)]
        int CharacterCount {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(131087)]
            get;
        }
        
        /// <summary>
        /// Returned as a VARIANT-marshalled object with no narrower type declared.
        /// </summary>
        [DispId(131088)]
        object Thumbnail {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(131088)]
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
        }
        
        /// <summary>
        /// ApplicationName can be set as well as read.
        /// </summary>
        [DispId(131089)]
        string ApplicationName {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(131089)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(131089)]
            [param: In()]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }
        
        /// <summary>
        /// A read-only int. Its getter carries a TypeLibFunc flag that most getters here lack.
        /// </summary>
        [DispId(131090)]
        int DocumentSecurity {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [TypeLibFunc(((short)(64)))]
            [DispId(131090)]
            get;
        }
        
        /// <summary>
        /// Category, Manager and Company are writable BStr strings, like Title.
        /// </summary>
        [DispId(131091)]
        string Category {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(131091)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(131091)]
            [param: In()]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }
        
        /// <summary>
        /// Read-only string; no setter is declared.
        /// </summary>
        [DispId(131092)]
        string PresentationFormat {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(131092)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
        
        [DispId(131093)]
        int ByteCount {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(131093)]
            get;
        }
        
        [DispId(131094)]
        int LineCount {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(131094)]
            get;
        }
        
        [DispId(131095)]
        int ParagraphCount {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(131095)]
            get;
        }
        
        [DispId(131096)]
        int SlideCount {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(131096)]
            get;
        }
        
        [DispId(131097)]
        int NoteCount {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(131097)]
            get;
        }
        
        [DispId(131098)]
        int HiddenSlideCount {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(131098)]
            get;
        }
        
        [DispId(131099)]
        int MultimediaClipCount {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(131099)]
            get;
        }
        
        [DispId(131100)]
        string Manager {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(131100)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(131100)]
            [param: In()]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }
        
        [DispId(131101)]
        string Company {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(131101)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(131101)]
            [param: In()]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }
        
        [DispId(131102)]
        int CharacterCountWithSpaces {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(131102)]
            get;
        }
        
        /// <summary>
        /// Returned as bool with default marshalling, read-only.
        /// </summary>
        [DispId(131103)]
        bool SharedDocument {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(131103)]
            get;
        }
        
        /// <summary>
        /// Read-only string.
        /// </summary>
        [DispId(131104)]
        string Version {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(131104)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
        
        /// <summary>
        /// Read-only VARIANT object. Like DocumentSecurity, its getter carries a TypeLibFunc flag.
        /// </summary>
        [DispId(131105)]
        object DigitalSignature {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(131105)]
            [TypeLibFunc(((short)(64)))]
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
        }
    }
    
    /// <summary>
    /// Because the class is ComImport with a Guid, `new OleDocumentPropertiesClass()` asks COM to
    /// create the object registered under that Guid. ClassInterfaceType.None stops the runtime from
    /// generating a class interface, so members are reached only through the interfaces listed.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [DefaultMember("Name")]
    [TypeLibType(((short)(2)))]
    [Guid("06983BA0-AE1E-43B4-83B6-8D6D5DFA5CEB")]
    [ComVisible(true)]
    [ComImport()]
    public class OleDocumentPropertiesClass : _OleDocumentProperties, OleDocumentProperties {
        
        /// <summary>
        /// extern with InternalCall and Runtime means there is no managed body; the runtime
        /// forwards the call to the COM object. The DispId and parameter list must stay identical
        /// to _OleDocumentProperties.Open.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(65537)]
        public virtual extern void Open([In, MarshalAs(UnmanagedType.BStr)] string sFileName, [In, Optional, DefaultParameterValue(false)] bool ReadOnly, [In, Optional, DefaultParameterValue(((OpenOptions)(0)))] OpenOptions Options);
        
        /// <summary>
        /// Forwarded to the COM object like Open, with the same optional flag default as the
        /// interface.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(65538)]
        public virtual extern void Close([In, Optional, DefaultParameterValue(false)] bool SaveBeforeClose);
        
        /// <summary>
        /// Forwarded to the COM object. The DispId must stay in step with the interface.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(65541)]
        public virtual extern void Save();
    }
}
