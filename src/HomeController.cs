/*
 * The home page controller under its older name; HomeControllerNew, the page the game uses, derives
 * from it. It keeps the page's Instance and ends the launch animation of the Home scene (the home
 * page when the stickman stage is hidden): a ball (HomeBall) rolls over the page and, when it reaches
 * the finish, the animation's objects are put away.
 */
using UnityEngine;

public class HomeController : BasePageController
{
    public static HomeController Instance { get; private set; }

    // the ball, the ground it rolls on and the finish
    [SerializeField]
    private GameObject launchAnimation;

    protected override void Awake()
    {
        base.Awake();
        Instance = this;
    }

    public void OnLaunchAnimationFinished()
    {
        Debug.Log("+++ HomeController.OnLaunchAnimationFinished");
        launchAnimation.SetActive(false);
    }
}
