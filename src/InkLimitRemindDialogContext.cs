/*
 * Holds the limit number for the ink-limit reminder and an optional callback run on closing; the
 * base context receives null.
 */
using System;
using UnityEngine;

public class InkLimitRemindDialogContext : DialogContext
{
    public int limitedNum { get; protected set; }
    public Action ActionClose { get; protected set; }

    public InkLimitRemindDialogContext(int limitedNum) : base(null)
    {
        this.limitedNum = limitedNum;
    }
    
    public InkLimitRemindDialogContext(int limitedNum,Action actionClose) : base(null)
    {
        this.limitedNum = limitedNum;
        this.ActionClose = actionClose;
    }
    
}
