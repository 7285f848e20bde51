using UnityEngine;
using UnityEngine.UI;
using Xunit;
using System.Linq;
public class TmpProbe
{
    [Fact]
    public void Probe()
    {
        GameHost.Boot("Level12");
        Host.RunFrames(2);
        float c = GameRecord.CoinsVolume;
        DialogUtil.ShowDialog("NotificationGuideGiftDialog");
        Host.RunFrames(40);
        System.Console.WriteLine(Host.Tree("NotificationGuideGiftDialog"));
        Host.Send("NotificationGuideGiftDialog", "OnOKButtonClicked", null);
        Host.RunFrames(2);
        System.Console.WriteLine("coins " + (GameRecord.CoinsVolume - c) + " open " + (GameObject.Find("NotificationGuideGiftDialog") != null));
        DialogUtil.ShowDialogWithContext("OpeningChestDialog", new OpeningChestDialogContext());
        Host.RunFrames(2);
        System.Console.WriteLine(Host.Tree("OpeningChestDialog"));
        Host.Send("OpeningChestDialog", "Close", null);
        Host.RunFrames(2);
        System.Console.WriteLine("chest open " + (GameObject.Find("OpeningChestDialog") != null));
    }
}
