// Stand-in for UnityEngine.Assertions (Unity engine API), written for this port. The game only names
// the namespace (StageGuideDialog.cs) and calls none of Assert's members.
namespace UnityEngine.Assertions
{
    public static class Assert { }
}
