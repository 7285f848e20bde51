/*
 * Fields of AdPayCallback: a static instance slot and a callback that takes a string.
 */
using System;

public partial class AdPayCallback
{
    private static AdPayCallback mInstance;
    private Action<string> callback;
}
