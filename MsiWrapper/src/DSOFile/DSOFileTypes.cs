/*
 * COM interop declarations for DSOFile's OLE document properties object; the CoClass attribute
 * lets new OleDocumentProperties() create an OleDocumentPropertiesClass instance.
 */
namespace DSOFile {
    using System.Runtime.InteropServices;
    
    
    [Guid("E3CA1CF6-E1B9-4BC4-92ED-6DD5C7E97D21")]
    [CoClass(typeof(OleDocumentPropertiesClass))]
    [ComImport()]
    public interface OleDocumentProperties : _OleDocumentProperties {
    }
    
    /// <summary>
    /// Each option is a separate bit, so options can be combined with |.
    /// </summary>
    public enum OpenOptions {
        dsoOptionDefault = 0,
        dsoOptionDontAutoCreate = 1,
        dsoOptionUseMBCStringsForNewSets = 2,
        dsoOptionOpenReadOnlyIfNoWriteAccess = 4,
    }
    
    public enum PropertyType {
        dsoPropertyTypeUnknown = 0,
        dsoPropertyTypeString = 1,
        dsoPropertyTypeLong = 2,
        dsoPropertyTypeDouble = 3,
        dsoPropertyTypeBool = 4,
        dsoPropertyTypeDate = 5,
    }
}
