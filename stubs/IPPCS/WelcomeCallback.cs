// Stand-in for the in-product purchase adapter's welcome window callback.
using System;

namespace IPPCS
{
    public delegate IPP_Result WelcomeCallback(string command, IntPtr parameters, uint params_count, IntPtr context, out string result);
}
