/*
 * Records where the VIP dialog was opened from, so it can be sent with the analytics events.
 */
using UnityEngine;

public class VIPDialogContext : DialogContext
{
    public VIPDialogContext(string source ,string from = null) : base(from)
    {
        Source = source;
    }

    public string Source { get; protected set; }
}
