using System.Runtime.InteropServices;

namespace RENTEVIA.Services
{
    #region obs-frontend-api
    /// <summary>
    /// The OBS frontend API; each declaration matches its native signature. The functions are
    /// answered by the frontend of the OBS in this process (the stand-in in stubs/OBS), which
    /// a DllImport cannot reach.
    /// </summary>
    internal static class obs_frontend_api
    {
        public const string importLibrary = "obs-frontend-api.dll";
        /// <summary>
        /// Cdecl matches the C exports; a wrong convention corrupts the stack when a call returns.
        /// </summary>
        public const CallingConvention importCall = CallingConvention.Cdecl;
        /// <summary>
        /// Ansi marshals strings as single-byte text for the native side.
        /// </summary>
        public const CharSet importCharSet = CharSet.Ansi;

        #region enum

        ///* ------------------------------------------------------------------------- */
        ///* UI event handling                                                         */

        ///**
        // * Frontend event types.
        // */
        public enum obs_frontend_event
        {
            /// <summary>
            /// Members take implicit values from zero in declaration order and must mirror the
            /// native enum; inserting or reordering a member shifts every later value, so events
            /// are misread.
            /// </summary>
            OBS_FRONTEND_EVENT_STREAMING_STARTING,
            OBS_FRONTEND_EVENT_STREAMING_STARTED,
            OBS_FRONTEND_EVENT_STREAMING_STOPPING,
            OBS_FRONTEND_EVENT_STREAMING_STOPPED,

            OBS_FRONTEND_EVENT_RECORDING_STARTING,
            OBS_FRONTEND_EVENT_RECORDING_STARTED,
            OBS_FRONTEND_EVENT_RECORDING_STOPPING,
            OBS_FRONTEND_EVENT_RECORDING_STOPPED,

            OBS_FRONTEND_EVENT_SCENE_CHANGED, //切换场景
            OBS_FRONTEND_EVENT_SCENE_LIST_CHANGED, //场景列表发生更改，变长或短

            OBS_FRONTEND_EVENT_TRANSITION_CHANGED,
            OBS_FRONTEND_EVENT_TRANSITION_STOPPED,
            OBS_FRONTEND_EVENT_TRANSITION_LIST_CHANGED,

            OBS_FRONTEND_EVENT_SCENE_COLLECTION_CHANGED, //配置文件发生更改，各种文件夹切换
            OBS_FRONTEND_EVENT_SCENE_COLLECTION_LIST_CHANGED, //不同文件夹之间切换

            OBS_FRONTEND_EVENT_PROFILE_CHANGED,
            OBS_FRONTEND_EVENT_PROFILE_LIST_CHANGED,

            OBS_FRONTEND_EVENT_EXIT,

            OBS_FRONTEND_EVENT_REPLAY_BUFFER_STARTING,
            OBS_FRONTEND_EVENT_REPLAY_BUFFER_STARTED,
            OBS_FRONTEND_EVENT_REPLAY_BUFFER_STOPPING,
            OBS_FRONTEND_EVENT_REPLAY_BUFFER_STOPPED,

            OBS_FRONTEND_EVENT_STUDIO_MODE_ENABLED,
            OBS_FRONTEND_EVENT_STUDIO_MODE_DISABLED,
            OBS_FRONTEND_EVENT_PREVIEW_SCENE_CHANGED,

            OBS_FRONTEND_EVENT_SCENE_COLLECTION_CLEANUP,
            OBS_FRONTEND_EVENT_FINISHED_LOADING,

            OBS_FRONTEND_EVENT_RECORDING_PAUSED,
            OBS_FRONTEND_EVENT_RECORDING_UNPAUSED,

            OBS_FRONTEND_EVENT_TRANSITION_DURATION_CHANGED,
            OBS_FRONTEND_EVENT_REPLAY_BUFFER_SAVED,

            OBS_FRONTEND_EVENT_VIRTUALCAM_STARTED,
            OBS_FRONTEND_EVENT_VIRTUALCAM_STOPPED,

            OBS_FRONTEND_EVENT_TBAR_VALUE_CHANGED,

        }
        #endregion


        #region function
        //// Pointer safety:  It is guaranteed that all pointers (except for
        ////                  obs_source_t returned by any of the get/set audio
        ////                  source functions) are owned by OBS core, and should
        ////                  should never be freed or destroyed.
        /////**
        //// * Adds a UI event callback to be called upon OBS core events such as
        //// * profile/scene changes, transitions, recording state changes, etc.
        //// *
        //// * @param  callback  Callback to add
        //// * @param  private_data  Private data to pass to the callback
        //// */
        public static void obs_frontend_add_event_callback(
            obs_frontend_event_cb callback, nint private_data) =>
            OBS.frontend.obs_frontend_add_event_callback((e, data) => callback((obs_frontend_event)e, data), private_data);

        /* get current scene. must be released via obs_source_release */
        public static nint obs_frontend_get_current_scene() => OBS.frontend.obs_frontend_get_current_scene();

        /* Get current transition. must be released via obs_source_release */
        public static nint obs_frontend_get_current_transition() => OBS.frontend.obs_frontend_get_current_transition();

        #endregion

        #region delegate

        //// note: if OBS_FRONTEND_EVENT_EXIT is fired, you must release all
        ////       references/pointers to output/encoders/services/displays,
        ////       or else OBS will softlock on shutdown
        [UnmanagedFunctionPointer(importCall, CharSet = importCharSet)]
        public delegate void obs_frontend_event_cb(obs_frontend_event _event, nint private_data);

        #endregion
    }
    #endregion

}
