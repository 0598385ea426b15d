// Stand-in for the native media database: the callback it calls for each change; param is a GCHandle of an FcNotification.
using System;

public delegate void FcNotifyProc( IntPtr context, uint reason, IntPtr param );
