using Unity.Collections;
using Unity.Collections.LowLevel.Unsafe;

namespace SysaNex.CoreAI {

    public partial class NavigationServer {

        /// <summary>
        /// Finds the client's most recent query, busy or completed. With no match, index is -1 and
        /// the shared dummy is returned so a ref can still be handed back.
        /// </summary>
        ref PathQueryData FindQuery(int clientID, out int index) {
            int newestFrame = int.MinValue;
            index = -1;
            for( var i = 0; i < queryPool.Length; i++ ) {
                ref var query = ref queryPool[i];
                if( query.clientID == clientID && query.frame > newestFrame ) {
                    newestFrame = query.frame;
                    index = i;
                }
            }

            if( index >= 0 ) {
                return ref queryPool[index];
            }

            return ref dummy;
        }

        /// <summary>
        /// Finds a slot that is not in busyQueries. Abandoned slots also have clientID 0 but stay
        /// busy until LateUpdate reclaims them, so the client ID alone is not enough. With every
        /// slot busy, index is -1 and the shared dummy is returned.
        /// </summary>
        ref PathQueryData FindFreeQuery(out int index) {
            for( var i = 0; i < queryPool.Length; i++ ) {
                if( queryPool[i].clientID == 0 && !busyQueries.Contains( i ) ) {
                    index = i;
                    return ref queryPool[i];
                }
            }

            index = -1;
            return ref dummy;
        }

        /// <summary>
        /// Allocates a cleared post-processor with Allocator.TempJob. Once handed to
        /// PathfindingJob.Create and RequestPath, the pool slot disposes and frees it when the slot
        /// is cleared.
        /// </summary>
        public static unsafe ref T CreatePostProcessorOfType<T>() where T : unmanaged, INavPathPostProcessor {
            var ptr = ( T* )UnsafeUtility.Malloc( sizeof(T), UnsafeUtility.AlignOf<T>(), Allocator.TempJob );
            UnsafeUtility.MemClear( ptr, sizeof(T) );
            return ref *ptr;
        }
    }
}
