/*
 * Base record for every stored object: it holds the database id, the creating and last-editing
 * users with their timestamps, and a validity flag. The SaveType enum lets the subclasses' Save
 * methods choose between inserting and updating.
 */
using System;

/// <summary>
/// Basic object for all objects
/// </summary>
namespace RAPTDesktopDataStructure
{
    public class Item
    {
        /// <summary>
        /// The parameterless constructor leaves this at 0, the same value subclasses send as the id
        /// when saving NEW. The setter is protected, so only subclasses can assign it, as their
        /// Save methods do from the returned row.
        /// </summary>
        ulong _id;          //item id in db
        User _CreateBy;
        DateTime _CreateDate;
        User _LastEditBy;
        DateTime _LastEditDate;
        bool _valid;
        public enum SaveType { NEW, EDIT };

        public ulong Id
        {
            get { return _id; }
            protected set { _id = value; }
        }

        public User CreateBy
        {
            get { return _CreateBy; }
            set { _CreateBy = value; }
        }

        public DateTime CreateDate
        {
            get { return _CreateDate; }
            set { _CreateDate = value; }
        }

        public User LastEditBy
        {
            get { return _LastEditBy; }
            set { _LastEditBy = value; }
        }

        public DateTime LastEditDate
        {
            get { return _LastEditDate; }
            set { _LastEditDate = value; }
        }

        public bool Valid
        {
            get { return _valid; }
            set { _valid = value; }
        }

        /// <summary>
        /// Both short constructors stamp creation and edit times with the current local time, start
        /// valid and attach no users.
        /// </summary>
        public Item()
        {
            Id = 0;
            CreateBy = null;
            LastEditBy = null;
            CreateDate = DateTime.Now;
            LastEditDate = DateTime.Now;
            Valid = true;
        }

        public Item(ulong Id)
        {
            this.Id = Id;
            CreateBy = null;
            LastEditBy = null;
            CreateDate = DateTime.Now;
            LastEditDate = DateTime.Now;
            Valid = true;
        }

        public Item(ulong Id, User CreateBy, DateTime CreateDate, User LastEditBy, DateTime LastEditDate, bool valid)
        {
            this.Id = Id;
            this.CreateBy = CreateBy;
            this.LastEditBy = LastEditBy;
            this.CreateDate = CreateDate;
            this.LastEditDate = LastEditDate;
            Valid = valid;
        }
    }
}
