/*
 * Publishes level readings as the LevelUpdate event. FireOnLevelUpdate packs the x and y values
 * and the color error into LevelUpdateEventArgs, and raise_LevelUpdate invokes the current
 * subscribers. The handler list changes only under the instance lock in the add and remove
 * accessors. The api constructor stores the_api before calling SetupEvents.
 */
using System;
using System.Collections.Generic;
using GarroDex.Interfaces;

namespace GarroDex.Net
{
    internal partial class LevelManagerImplementer : ILevelManager
    {
        #region Attributes

        private GarroDexApiSingleton the_api;
        private EventHandler<LevelUpdateEventArgs> level_update_handler;

        #endregion
        #region Constructor

        internal LevelManagerImplementer(GarroDexApiSingleton api)
        {
            the_api = api;

            SetupEvents();
        }


        /// <summary>
        /// Leaves the_api and level_update_handler null and skips SetupEvents.
        /// </summary>
        internal LevelManagerImplementer()
        {
        }

        #endregion
        #region Fire Events

        /// <summary>
        /// x and y arrive as float and color_error as double, the same types as
        /// LevelUpdateCallback. All three are passed through unchanged.
        /// </summary>
        internal void FireOnLevelUpdate(float x, float y, double color_error)
        {
            // Create the packet
            LevelUpdateEventArgs args = new LevelUpdateEventArgs(x, y, color_error);

            // Raise the event
            raise_LevelUpdate(this, args);
        }

        #endregion
        #region Events

        // Callback Definition
        private delegate void LevelUpdateCallback(float x, float y, double color_error);



        public virtual event EventHandler<LevelUpdateEventArgs> LevelUpdate
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                // Combine with a null list returns value alone, and Remove of the last subscriber
                // sets the field back to null.
                level_update_handler = (EventHandler<LevelUpdateEventArgs>)System.Delegate.Combine(level_update_handler, value);
                GC.KeepAlive(this);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                level_update_handler = (EventHandler<LevelUpdateEventArgs>)System.Delegate.Remove(level_update_handler, value);
                GC.KeepAlive(this);
            }
        }

        [System.Runtime.CompilerServices.SpecialName]
        protected virtual void raise_LevelUpdate(object sender, LevelUpdateEventArgs e)
        {
            // The local copy keeps the null check and the invocation on one list if a handler is
            // removed concurrently. Handlers run on the thread that called FireOnLevelUpdate.
            EventHandler<LevelUpdateEventArgs> eh = level_update_handler;
            if (null != eh)
                eh(sender, e);
        }

        #endregion
    }
}
