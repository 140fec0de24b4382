using System;
using Microsoft.Xna.Framework.Content;

namespace Ralvero.Common
{
    public abstract class CommonObject : ICommonObject
    {
        #region Members
        public string Name { get; set; }

        [ContentSerializerIgnore]
        public Guid Guid { get; set; }
        #endregion Members

        #region Constructors
        public CommonObject()
        {
            this.Name = string.Empty;
            this.Guid = Guid.NewGuid();
        }
        
        public CommonObject(string name)
        {
            // Only the name is set here, so Guid is left as Guid.Empty unless a caller assigns
            // one.
            this.Name = name;
        }
        #endregion Constructors
    }
}
