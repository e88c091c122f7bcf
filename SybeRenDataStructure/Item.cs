/*
 * Holds the identity and audit fields that Map, PathLogPoint, Point and TripPoint inherit: an id,
 * who created and last edited the record and when, and a validity flag. The subclasses fill these
 * through the full constructor when they load a row. Their Save methods overwrite some of these
 * fields from the row that the save procedure returns.
 */
using System;

namespace SybeRenDataStructure
{
    public class Item
    {
        private ulong _id;
        private User _createby;
        private DateTime _createdate;
        private User _lasteditby;
        private DateTime _lasteditdate;
        private bool _valid;

        /// <summary>
        /// The setter is protected, so outside code can set the id only through a constructor. The
        /// subclasses' Save methods replace it with the id the database returns.
        /// </summary>
        public ulong Id
        {
            get { return _id; }
            protected set { _id = value; }
        }

        public User CreateBy
        {
            get { return _createby; }
            set { _createby = value; }
        }
        
        public DateTime CreateDate
        {
            get { return _createdate; }
            set { _createdate = value; }
        }
        
        public User LastEditBy
        {
            get { return _lasteditby; }
            set { _lasteditby = value; }
        }
        public DateTime LastEditDate
        {
            get { return _lasteditdate; }
            set { _lasteditdate = value; }
        }
        public bool Valid
        {
            get { return _valid; }
            set { _valid = value; }
        }

        /// <summary>
        /// Both dates get the local DateTime.Now, the users stay null and Valid starts true. An id
        /// of 0 matches what the Save methods send for a new row.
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
            this.Valid = valid;
        }

        /// <summary>
        /// Selects between the "NEW" and "EDIT" branches of the subclasses' Save methods, which
        /// send that text as the first procedure parameter.
        /// </summary>
        public enum SaveType { NEW = 0, EDIT = 1 };
    }
}
