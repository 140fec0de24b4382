/*
 * Gives each object a Name and a fresh Guid on every construction. Guid is excluded from content
 * serialization, so loaded objects and clones get new identifiers.
 */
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
            this.Name = name;
            this.Guid = Guid.NewGuid();
        }
        #endregion Constructors
    }
}
