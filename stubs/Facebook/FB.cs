// Stand-in for the Facebook SDK's FB.ShareLink: prints "[share] facebook <uri> <text>" instead of opening the share dialog.
using System;
using UnityEngine;

namespace Facebook.Unity
{
    public static class FB
    {
        public static void ShareLink(Uri contentURL, string contentTitle = "", string contentDescription = "", Uri photoURL = null, Action<object> callback = null)
        {
            Engine.Print("[share] facebook " + contentURL + " " + contentDescription);
        }
    }
}
