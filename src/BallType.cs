/// <summary>
/// Ball skins. Saved as int (current and gift ball, the cloud record's paid_balls list) and by
/// name (the paid_ball_type_<name> keys), so members keep their order and names. Ball1 shares its
/// value with BallTypeStart, which is declared first so the value's name (and its paid key) reads
/// BallTypeStart, as AdVedioCallBack.InitList expects; Normal is the plain Ball, the value a
/// GiftRemindDialogContext holds when no particular ball is named.
/// </summary>
public enum BallType
{
    Ball,
    Normal = Ball,
    BallTypeStart,
    Ball1 = BallTypeStart,
    Ball2,
    Ball3,
    Ball4,
    Ball5,
    Ball6,
    Ball7,
    Ball8,
    Ball9,
    Ball10,
    Ball11,
    Ball12,
    Ball13,
    Ball14,
    Ball15,
    Ball16,
    Ball17,
    Ball18,
    Ball19,
    Ball20,
    Ball21,
    Ball22,
    Ball23,
    Ball26,
    Ball_Fire,
    Ball_Fire_Purple,
}
