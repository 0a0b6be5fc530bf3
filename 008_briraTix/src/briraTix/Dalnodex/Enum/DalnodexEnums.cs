/*
 * Holds the app-wide enums: keys for user-facing messages, panel identifiers, model object kinds,
 * and how a panel is shown. Every enum except ModelObjectType takes implicit values counted from
 * zero in declaration order. Inserting a member therefore renumbers every later one for any code
 * that stores or compares the integers.
 */
using UnityEngine;


namespace briraTix.Dalnodex.Enum
{
    public enum DisplayableMessage
    {
        /// <summary>
        /// None is the first member, so it is the zero value and the default of any unset
        /// DisplayableMessage.
        /// </summary>
        None,

        NewUserFailed,
        ChangePasswordFailure,
        ChangePasswordMissmatch,

        CreditUserPointsPurchaseFailure,
        CreditUserAdwatchFailure,
        RequestPointsReductionForPurchaseFailure,

        GetDownloadLinkFailure,
        AdwatchNotCompletedFailure,
        StorePurchaseError,

        GetPointsBalanceFailure,
        DownloadMidiFailure,
        GetChordsFailure,

        RequestPointsReductionFailed,
        NoConnection,
        ConnectionEstablished,
        EmailInUse,
        EmailPasswordMismatch,
        PasswordNotToStandards,
        EmailNotAuthorized,
        NotEnoughPoints,
        NoAdReady,
        EmailDidntMatch,
        NewPasswordSameAsOldPassword,
        ServerError,
        NoResults,
        SocialNetworkLoginFailure,
        MonetizationNotInitialized,
        EmailAlreadyInUseBySocialMediaAccount,
        EmailChanged,
        EmailNotFound,
        PasswordChanged,
        CreditUserAdwatchInformServerFailure,
        EmailAutoLoginFailure,
        ConnnectionTimeOut,
        CreditRewardFailure,
        SyncSuccess,
        SyncFailure,
        ResetPassword,
        RewardsInquiryFailed,
        NoConnectionNoUser,
        InvalidMidiFailure,
        ClickSongError,
        PurchaseValidationError,
        FraudDetectedError,
        NoCreditToBuySong
    }

    public enum PanelType
    {
        /// <summary>
        /// None is first, so it is the default PanelType value.
        /// </summary>
        None,
        Library,
        Playback,
        PlaybackSettings,
        Tuner,
        MonetizationLogin,
        Login,
        MainPanel,
        TabPurchase,
        UserPanel,
        MenuPanel,
        PointPurchasePanel,
        SongInfo,
        Tracks,
        ModalSelectionPanel,
        PurchaseSelectionPanel,
        RequestSongPanel,
        ChangePasswordPanel,
        ModalPanel,
        LegalPanel,
        ModalPointsPurchase,
        ModalYesNoPanel,
        RewardDisplay,
        Autologin,
        UpdateVersion,
        Karaoke,
        ModalProgress,
        Languages,
        Fraud,
        PurchaseSubscription,
        SubscriptionPointsGained,
        SubscriptionTransition,
        ForceUpdate,
        Video,

        SongAnalysis
    }

    /// <summary>
    /// Explicit values start at 1, so default(ModelObjectType) is 0, which matches no named member.
    /// </summary>
    public enum ModelObjectType
    {
        UserProfile = 1,
        UserProvider = 2,
        UserSong = 3,
        SongInfo = 4,
        Purchase = 5,
        SongRequest = 6
    }

    public enum PanelExibitionType
    {
        /// <summary>
        /// EXCLUSIVE is 0, so it is the default display type.
        /// </summary>
        EXCLUSIVE, ADDITIVE
    }
}
