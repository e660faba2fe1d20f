/*
 * Task reward kinds; None is 0, so an unset field reads as None.
 */
namespace meldenex.data{
    public enum TaskRewardType{
        None,
        Gold,
        Key,
        TimeCrystal,
        Friendship,
    }

}
