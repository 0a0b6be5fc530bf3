using System;
using System.Linq;
using JetBrains.Annotations;
using briraTix.Dalnodex.Ui;
using UnityEngine;
using UnityEngine.UI;
using DataAccess = briraTix.Dalnodex.DataAccess;
using Enum = briraTix.Dalnodex.Enum;
using Events = briraTix.Dalnodex.Events;
using Login = briraTix.Login;
using Models = briraTix.Dalnodex.Models;
using Utilities = briraTix.Dalnodex.Utilities;

/// <summary>
/// Email and password or Facebook sign-in, with password reset; buttons are disabled when input is
/// not valid or there is no connection.
/// </summary>
public class LoginPage : LoginSlidingPage
{
  [SerializeField] private Button forgotButton;
  [SerializeField] private Button loginButton;
  [SerializeField] private Button loginWithFacebokButton;
  [SerializeField] private InputField emailField;
  [SerializeField] private LoginPanel loginPanel;
  private string email;
  private string password;
  private bool isInternetUp = true;

  /// <summary>
  /// This function will send a forgot password request for the entered email address
  /// </summary>
  [UsedImplicitly]
  public void ButtonForgotPassword()
  {
    // The only email check is a non-empty string that contains "@".
    if (string.IsNullOrEmpty(email) || !email.Contains("@"))
    {
      // We need a real address for this.
      return;
    }

    // Use a callback to let the user know if the email address is even associated with an account so we
    //  don't let the user send a reset password request to an email address that has no account.
    Action< bool, Models.UserProfile> userExistsCallback = (p_userExists, profile) =>
    {
      Utilities.MonoBehaviourSingleton<Blocker>.Instance.Hide();
      if (p_userExists)
      {
        Events.EventBus.Instance.PostEvent(new Events.Models.OnRequestResetEmailPassword { EmailAddress = email });

        // Display a message to the user that they have been sent an email to reset their password.
        Events.EventBus.Instance.PostEvent(new Events.Models.OnSendDisplayableMessage
        {
          TheMessage = Enum.DisplayableMessage.ResetPassword
        });
      }
      else
      {
        // Display a message to the user that no account was found under that email address.
        Events.EventBus.Instance.PostEvent(new Events.Models.OnSendDisplayableMessage
        {
          TheMessage = Enum.DisplayableMessage.EmailNotFound
        });
      }
    };

    // The blocker is hidden in the callback whichever way the lookup ends.
    Utilities.MonoBehaviourSingleton< Blocker>.Instance.Show("Verifying Account");
    DataAccess.DataManager.Instance.GetUserDetails( email, userExistsCallback);
  }

  /// <summary>
  /// This function will generate a login request and send it out
  /// </summary>
  [UsedImplicitly]
  public void ButtonLogin()
  {
    if (string.IsNullOrEmpty(email) || !email.Contains("@"))
    {
      return;
    }

    if (string.IsNullOrEmpty(password))
    {
      return;
    }

    var loginRequest = new Events.Models.OnRequestLogin
    {
      Email = email,
      Password = password,
      WhichNetwork = Login.SocialNetwork.NONE,
    };
    TryLogin(loginRequest);
  }

  [UsedImplicitly]
  public void ButtonLoginFacebook()
  {

    var loginRequest = new Events.Models.OnRequestLogin
    {
      Email = string.Empty,
      Password = string.Empty,
      WhichNetwork = Login.SocialNetwork.FACEBOOK,
    };
    TryLogin(loginRequest);

  }

  /// <summary>
  /// Email sign-in first checks that the account exists; social sign-in sends the request directly.
  /// </summary>
  private void TryLogin(Events.Models.OnRequestLogin loginRequest)
  {
    Action<bool, Models.UserProfile> userExistsCallback = (p_userExists, profile) =>
    {
      if (p_userExists)
      {
        SendLoginRequest(loginRequest);
      }
      else
      {
        Utilities.MonoBehaviourSingleton<Blocker>.Instance.Hide();
        // A failed lookup means no connection when offline, or an unknown email when online.
        if (DataAccess.DataManager.Instance.IsInternetConnected)
        {
          Events.EventBus.Instance.PostEvent(new Events.Models.OnSendDisplayableMessage
          {
            TheMessage = Enum.DisplayableMessage.EmailNotFound
          });
        }
        else
        {
          Events.EventBus.Instance.PostEvent(new Events.Models.OnSendDisplayableMessage
          {
            TheMessage = Enum.DisplayableMessage.NoConnection
          });
        }
      }
    };

    // Hides the blocker if the connection drops; the handler is removed again in OnLoginSuccess
    // and OnLoginFailure.
    DataAccess.DataManager.Instance.OnFindInternetDown += HandleInternetDown;
    Utilities.MonoBehaviourSingleton<GuiManager>.Instance.ResetInternetLoopAndSetInterval(3f);
    Utilities.MonoBehaviourSingleton<Blocker>.Instance.Show("Signing in");
    if (loginRequest.WhichNetwork == Login.SocialNetwork.NONE)
    {
      DataAccess.DataManager.Instance.GetUserDetails(email, userExistsCallback);
    }
    else
    {
      SendLoginRequest(loginRequest);
    }
  }

  private void SendLoginRequest(Events.Models.OnRequestLogin loginRequest)
  {
    // Sent after a short delay instead of immediately.
    StartCoroutine(SmallDelay(() => Events.EventBus.Instance.PostEvent(loginRequest)));
  }

  private void HandleInternetDown()
  {
    Utilities.MonoBehaviourSingleton<Blocker>.Instance.Hide();
  }

  /// <summary>
  /// Update the email field to the correct value
  /// </summary>
  [UsedImplicitly]
  public void InputEmailChanged(string value)
  {
    email = value;
    UpdateButtons();
  }

  /// <summary>
  /// Update the password field to the correct value
  /// </summary>
  [UsedImplicitly]
  public void InputPasswordChanged(string value)
  {
    password = value;
    UpdateButtons();
  }

  public void OnLoginFailure()
  {
    // Nothing is done when offline; the internet-down handler covers that case.
    if (DataAccess.DataManager.Instance.VerifyInternetConnection())
    {
      DataAccess.DataManager.Instance.OnFindInternetDown -= HandleInternetDown;
      if (!IsOpen)
      {
        return;
      }
      Utilities.MonoBehaviourSingleton<Blocker>.Instance.Hide();
    }
  }

  public void OnLoginSuccess()
  {
    if (DataAccess.DataManager.Instance.VerifyInternetConnection())
    {
      DataAccess.DataManager.Instance.OnFindInternetDown -= HandleInternetDown;
      if (!IsOpen)
      {
        return;
      }
      // The blocker is hidden at once; the search panel opens when the close animation ends.
      Utilities.MonoBehaviourSingleton<Blocker>.Instance.Hide();
      Close(() =>
      {
        loginPanel.OpenSearchPanel();
      });
    }
  }

  public override void Open()
  {
    // Fields are cleared before the panel opens so that no values from the last visit show.
    Clear();

    base.Open();
    emailField.Select();

    Utilities.MonoBehaviourSingleton<Blocker>.Instance.Hide();
  }

  void Clear()
  {
    // Clear out the text fields so we don't have any information pre-filled from the previous time the panel was opened.
    InputField[] inputFields = GetComponentsInChildren<InputField>(true);
    foreach (var input in inputFields)
    {
      input.text = string.Empty;
    }

    email = string.Empty;
    password = string.Empty;
    UpdateButtons();
  }

  void UpdateButtons()
  {
    var isEmailValid = !string.IsNullOrEmpty(email) && email.Contains("@");
    var isPasswordValid = !string.IsNullOrEmpty(password);
    // Uses the same email rule as the button handlers, so a disabled button matches an early
    // return.
    loginButton.interactable = isEmailValid && isPasswordValid && isInternetUp;
    forgotButton.interactable = isEmailValid && isInternetUp;
    loginWithFacebokButton.interactable = isInternetUp;
  }

  public void InternetConnectionStatusChanged(bool p_isInternetUp)
  {
    isInternetUp = p_isInternetUp;
    UpdateButtons();
  }
}
