using System;

namespace SQLite
{
 
    
    /// <summary>
    /// Flags combine bitwise: AllImplicit is ImplicitPK | ImplicitIndex, that is 0x001 | 0x002 =
    /// 0x003.
    /// </summary>
    [Flags]
    public enum CreateFlags
    {
        None =                 0x000,
        ImplicitPK =           0x001,    // create a primary key for field called 'Id'
        ImplicitIndex =        0x002,    // create an index for fields ending in 'Id'
        AllImplicit =          0x003,    // do both above

        AutoIncPK =            0x004     // force PK field to be auto inc
    }

    [Flags]
    public enum SQLiteOpenFlags
    {
        /// <summary>
        /// Flag values that can be combined with a bitwise OR when a connection is opened.
        /// </summary>
        ReadOnly =             0x00000001,  
        ReadWrite =            0x00000002,  
        Create =               0x00000004,  

        NoMutex =              0x00008000,  
        FullMutex =            0x00010000,  
        SharedCache =          0x00020000,  
        PrivateCache =         0x00040000,  
        /// <summary>
        /// The protection values share bits: 0x00300000 equals 0x00100000 | 0x00200000, so test
        /// them as a whole value, not as single bits.
        /// </summary>
        ProtectionComplete =   0x00100000,
        ProtectionCompleteUnlessOpen = 0x00200000,
        ProtectionCompleteUntilFirstUserAuthentication = 0x00300000,
        ProtectionNone =       0x00400000
    }
}
