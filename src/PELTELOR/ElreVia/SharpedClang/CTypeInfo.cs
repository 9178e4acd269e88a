/*
 * Mutable description of one C type, filled in from libclang data. Flags mark it as void,
 * anonymous, scalar, pointer, array, struct, union or enum, and two names hold its spelling. A
 * nested CTypeInfo lets one description point at another, so descriptions can form chains. Struct
 * and union members and enum constants collect in lists that are created the first time they are
 * read.
 */
using System.Collections.Generic;

namespace PELTELOR.ElreVia.SharpedClang
{
    public class CTypeInfo
    {
        private bool _isVoid;
        private bool _isAnon;
        private bool _isScalar;
        private string _typeName;
        private string _origTypeName;
        private bool _isPointer;
        private bool _isArray;
        /// <summary>
        /// Starts at 0 and is read together with IsArray.
        /// </summary>
        private long _arraySize;
        /// <summary>
        /// Nested type description, letting one CTypeInfo refer to another; null until assigned.
        /// </summary>
        private CTypeInfo _typeInfo;
        private bool _useTypedefName;
        private bool _isStruct;
        private bool _isUnion;
        private IList<CVariableDeclaration> _recordMembers;
        private bool _isEnum;
        private IList<CEnumMember> _enumMembers;


        /// <summary>
        /// Sets every kind flag to false and leaves the name, size, nested type and member list
        /// empty, so a new instance describes no kind until a caller sets one. UseTypedefName,
        /// OriginalTypeName and EnumMembers keep their default false or null.
        /// </summary>
        public CTypeInfo()
        {
            _isArray = false;
            _isPointer = false;
            _isScalar = false;
            _isUnion = false;
            _isStruct = false;
            _isEnum = false;
            _isVoid = false;
            _isAnon = false;
            _arraySize = 0;
            _typeName = null;
            _typeInfo = null;
            _recordMembers = null;
        }

        public bool IsVoid
        {
            get { return _isVoid; }
            set { _isVoid = value; }
        }

        public bool IsAnon
        {
            get { return _isAnon; }
            set { _isAnon = value; }
        }

        public bool IsScalar
        {
            get { return _isScalar; }
            set { _isScalar = value; }
        }

        public string TypeName
        {
            get { return _typeName; }
            set { _typeName = value; }
        }

        public string OriginalTypeName
        {
            get { return _origTypeName; }
            set { _origTypeName = value; }
        }

        public bool IsPointer
        {
            get { return _isPointer; }
            set { _isPointer = value; }
        }

        public bool IsArray
        {
            get { return _isArray; }
            set { _isArray = value; }
        }

        public long ArraySize
        {
            get { return _arraySize; }
            set { _arraySize = value; }
        }

        public CTypeInfo TypeInfo
        {
            get { return _typeInfo; }
            set { _typeInfo = value; }
        }

        public bool UseTypedefName
        {
            get { return _useTypedefName; }
            set { _useTypedefName = value; }
        }

        public bool IsStruct
        {
            get { return _isStruct; }
            set { _isStruct = value; }
        }

        public bool IsUnion
        {
            get { return _isUnion; }
            set { _isUnion = value; }
        }

        /// <summary>
        /// Has no setter and is derived on each read: true when IsStruct or IsUnion is set, so set
        /// one of those instead.
        /// </summary>
        public bool IsRecord
        {
            get
            {
                return (_isStruct || _isUnion);
            }
        }

        /// <summary>
        /// Has no setter; callers add members to the list it returns. On an instance with no
        /// members, even a plain read creates and keeps an empty list, so reading changes state.
        /// </summary>
        public IList<CVariableDeclaration> RecordMembers
        {
            get 
            {
                if (_recordMembers == null)
                {
                    /* Initialize on demand. */
                    _recordMembers = new List<CVariableDeclaration>();
                }
                return _recordMembers; 
            }
        }

        public bool IsEnum
        {
            get { return _isEnum; }
            set { _isEnum = value; }
        }

        /// <summary>
        /// The same on-demand list as RecordMembers, holding enum constants in the order the enum
        /// visitor adds them.
        /// </summary>
        public IList<CEnumMember> EnumMembers
        {
            get 
            {
                if (_enumMembers == null)
                {
                    /* Initialize on demand. */
                    _enumMembers = new List<CEnumMember>();
                }
                return _enumMembers; 
            }
        }
    }
}
