/*
 * Anchor keeps one last-seen number for each of priorities 1 to 3, stored at indexes 0 to 2.
 * Anchors pairs a server anchor with a client anchor.
 */
using System;

namespace ValreTra.FarmManager.Sync
{
    public class Anchor
    {
        private readonly int[] last=new int[3];

        public int Get(int priority)
        {
            // A priority outside 1–3 throws IndexOutOfRangeException here, while IsGreater returns
            // false for it.
            return last[priority-1];
        }

        protected virtual void Set(int index, int value)
        {
            last[index] = value;
        }

        public int last1 {
            get { return last[0]; }
            set { Set(0, value); }
        }

        public int last2
        {
            get { return last[1]; }
            set { Set(1, value); }
        }

        public int last3
        {
            get { return last[2]; }
            set { Set(2, value); }
        }

        /// <summary>
        /// One shared instance whose writes throw, so its setters fail, as does SetLastIfGreater
        /// with any positive value.
        /// </summary>
        public static Anchor Empty
        {
            get { return emptyAnchor; }
        }

        private static Anchor emptyAnchor = new EmptyAnchor();

        /// <summary>
        /// Only raises a value: with last2 = 5, SetLastIfGreater(2, 7) stores 7, while
        /// SetLastIfGreater(2, 5) returns false.
        /// </summary>
        public bool SetLastIfGreater(int priority, int value)
        {
            if (!IsGreater(priority,value)) return false;

            Set(priority - 1, value);
            return true;
        }

        public bool IsGreater(int priority, int value)
        {
            var index = priority - 1;

            if (index < last.GetLowerBound(0) || index > last.GetUpperBound(0))
                return false;

            return last[index] < value;
        }

        /// <summary>
        /// The copy is always a plain Anchor, so copying Empty gives a writable anchor of zeros.
        /// </summary>
        public Anchor Copy()
        {
            Anchor a = new Anchor();
            this.last.CopyTo(a.last,0); 
            return a;
        }

        class EmptyAnchor : Anchor
        {
            protected override void Set(int index, int value)
            {
                throw new Exception("Cannot update EmptyAnchor");
            }
        }
    }


    public class Anchors
    {
        public Anchors(Anchor server, Anchor client)
        {
            Server=server;
            Client=client;
        }

        public Anchor Server {get;private set;}
        public Anchor Client {get;private set;}
    }
}
