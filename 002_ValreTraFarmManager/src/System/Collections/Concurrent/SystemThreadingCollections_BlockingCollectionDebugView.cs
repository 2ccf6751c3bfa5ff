using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

namespace System.Collections.Concurrent
{
    // A debugger view of the blocking collection to surface additional debugging properties and 
    // to ensure that the BlockingCollection does not become a debugger days because it directly
    // exposes an IEnuemrable.
  
    internal sealed class SystemThreadingCollections_BlockingCollectionDebugView<T>
    {

        private BlockingCollection<T> m_blockingCollection; // The collection being viewed.
      
        // Constructor
        public SystemThreadingCollections_BlockingCollectionDebugView(BlockingCollection<T> collection)
        {
            if (collection == null)
            {
                throw new ArgumentNullException("collection");
            }
            m_blockingCollection = collection;
        }

        /// <summary>
        /// RootHidden lists the elements directly under the collection in the debugger, with no
        /// Items node in between.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.RootHidden)]
        public T[] Items
        {
            get
            {
                // ToArray copies the current contents without taking them, so inspecting in the
                // debugger leaves the collection unchanged.
                return m_blockingCollection.ToArray();
            }
        }      
    }
}
