/*
 * Runs the control panel login screen: it prepares the login view model, wires its buttons to
 * routed commands, times out idle logins and handles the authentication result. Pressing continue
 * stores the entered user data, registers AuthenticationResult as its callback and calls the
 * supplied authenticate action. The result then either completes the login or sets an error
 * message. When the remote check fails while offline or in standalone mode, a local account kept
 * from earlier successful logins is checked instead, and every successful login creates that
 * account or extends its expiry.
 */
using System;
using System.Windows;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel.KioskServices;
using Brarito.Rental.Model;
using Brarito.Rental.Model.Audit;
using Brarito.Rental.Model.Utility;
using Brarito.Rental.UI;
using Brarito.Rental.UI.Commands;
using Brarito.Rental.UI.Models;
using Brarito.Rental.UI.Views;

namespace Brarito.Rental.Services.Controllers
{
  public class ControlPanelViewController : BaseControlPanelController
  {
    private static readonly String LoginIdleTimerName = String.Empty;
    /// <summary>
    /// This expiry value is passed both when a local account is created and when an existing one's
    /// expiry is slid forward.
    /// </summary>
    private const int LOCAL_ACCOUNT_EXPIRE = 14;

    public static void ConfigureLoginView(LoginInfo loginInfo)
    {
      // 1000 * 60 = 60000, passed as the timeout of the login idle timer.
      const int LOGIN_TIMEOUT = 1000 * 60;

      BaseControlPanelController.UpdateUserName("N/A"); // Set to default for unauthenticated states

      var userControl = GetViewUserControl();
      if (userControl != null)
      {
        LoginModel vm;
        if (loginInfo.Model != null)
        {
          // Reusing the model stored on loginInfo keeps its state, such as an earlier error
          // message, when the view is shown again.
          vm = loginInfo.Model;
        }
        else
        {
          vm = new LoginModel
          {
            Title = "Brarito Control Panel Login",
            ErrorMessage = ""
          };
          loginInfo.Model = vm;
        }

        vm.CancelAction = loginInfo.CancelAction;
        if (vm.CancelAction != null)
        {
          // Each button command is registered only when its action is supplied, so a missing
          // action leaves that button without a command.
          vm.CancelButtonCommand = DynamicRouting.RegisterRoutedCommand(Commands.CancelButtonCommand, CancelButtonCommand_Execute);
        }
        vm.ContinueAction = loginInfo.ContinueAction;
        if (vm.ContinueAction != null)
        {
          vm.ContinueButtonCommand = DynamicRouting.RegisterRoutedCommand<UserData>(Commands.ContinueButtonCommand, ContinueButtonCommand_Execute);
        }
        vm.AuthenticateAction = loginInfo.AuthenticateAction;

        userControl.DataContext = vm;
        // If this timer fires before a login completes, TimeOutAction removes it and invokes the
        // cancel action.
        OrchestrationService.StartIdleTimer(LOGIN_TIMEOUT, TimeOutAction, LoginIdleTimerName);
      }
    }

    public static void ClosingLoginView(LoginInfo loginInfo)
    {
    }

    private static string FailedLogin(string userName, string response)
    {
      var errorMessage = "Invalid UserName / Password";
      var audit_message = $"Control Panel | LOGIN FAILED, reason: {response}";
      LogHelper.Instance.LogTo("UserLoginLog", audit_message);
      LogHelper.Instance.LogTo("ControlPanelActionLog", audit_message);

      // Known response codes get specific messages, and any other code keeps the generic invalid
      // user name and password text; for example, "Error" asks the user to try again.
      if (response.Equals("MissingUser"))
      {
        errorMessage = "The specified user account does not exist.";
      }
      else if (response.Equals("AuthenticationFailed"))
      {
        errorMessage = "The user account could not be authenticated.";
      }
      else if (response.Equals("Error"))
      {
        errorMessage = "There was an error while authenticating, please try again.";
      }
      return errorMessage;
    }

    /// <summary>
    /// Records the login in the audit and log files, then creates a local account with the entered
    /// password or slides an existing account's expiry, so later offline logins for this user can
    /// be checked locally.
    /// </summary>
    private static void SuccessfulLogin(UserData userData, string audit_message, bool isOnline)
    {
      BaseControlPanelController.UpdateUserName(userData.Id);

      BaseControlPanelController.InnerSendAuditEvent(userData.StoreNumber, "CP_Login", userData.Id,
          "CP Bundle", audit_message);

      var login_message = $"Control Panel | LOGIN SUCCESS for user : {userData.Id}, online = {isOnline.ToString()}";
      LogHelper.Instance.LogTo("UserLoginLog", login_message);
      LogHelper.Instance.LogTo("ControlPanelActionLog", login_message);

      //create and/or update the local user account
      if (BaseControlPanelController.SecurityUserExists(userData.Id))
      {
        //local account exists, move the expire date out
        BaseControlPanelController.SecuritySlideExpirationDate(userData.Id, LOCAL_ACCOUNT_EXPIRE);
      }
      else
      {
        //local account does not exists, create one
        BaseControlPanelController.SecurityCreateUser(userData.Id, userData.Password, LOCAL_ACCOUNT_EXPIRE);
      }
    }

    public static void AuthenticationResult(IRemoteServiceResult result)
    {
      // The view model holds the user data captured when continue was pressed, so this callback
      // relies on ContinueButtonCommand_Execute having run first.
      var vm = GetViewModel<LoginModel>();
      if (vm != null)
      {
        if (result != null)
        {
          if (result.Success)
          {
            SuccessfulLogin(vm.UserData, "Successful login into the Control Panel Application bundle.", true);
            vm.ContinueAction?.Invoke();
          }
          else
          {
            // These failure properties decide the path: offline or standalone failures are checked
            // against the local account, and any other failure reports the remote response code.
            var properties = BaseControlPanelController.ConvertResultProperties(result.Properties);
            //if we don't have internet connection or never was able to get one. We fall back to the local account. 
            if (!properties.IsOnline || properties.StandAlone)
            {
              //this user does not have a local account yet, so it cannot be verified offline. 
              if (!BaseControlPanelController.SecurityUserExists(properties.UserName))
              {
                vm.ErrorMessage = FailedLogin(properties.UserName, "MissingUser");
              }
              else if (BaseControlPanelController.SecurityAuthenticate(properties.UserName, properties.Password))
              {
                SuccessfulLogin(vm.UserData, "Successful login into the Control Panel Application bundle using local account.", false);
                vm.ContinueAction?.Invoke();
              }
              else
              {
                //wrong username and/or password given. 
                vm.ErrorMessage = FailedLogin(properties.UserName, "AuthenticationFailed");
              }
            }
            else
            {
              vm.ErrorMessage = FailedLogin(properties.UserName, properties.Response);
            }
          }
        }
        else
        {
          // A null result is treated as a cancel rather than as a failed login.
          vm.CancelAction?.Invoke();
        }
        // This is set on every path once the model exists, so the login can be tried again after a
        // failure.
        vm.EnableLogin = true;
      }
    }

    public static void CancelButtonCommand_Execute()
    {
      GetViewModel<LoginModel>()?.CancelAction?.Invoke();
    }

    public static void ContinueButtonCommand_Execute(UserData userData)
    {
      var vm = GetViewModel<LoginModel>();
      if (vm?.AuthenticateAction != null)
      {
        // The callback must be set before the authenticate action runs, because that action
        // reports back through it.
        userData.AuthenticationResultCallback = AuthenticationResult;
        vm.UserData = userData;
        vm.AuthenticateAction(userData);
      }
    }

    public static void TimeOutAction()
    {
      var vm = GetViewModel<LoginModel>();
      var cancelAction = vm?.CancelAction;
      // The timer is removed before the cancel action runs, so it cannot fire again for this
      // login.
      OrchestrationService.RemoveIdleTimer(LoginIdleTimerName);
      LogHelper.Instance.LogTo("UserLoginLog", "Control Panel | Login timed out");
      cancelAction?.Invoke();
    }
  }
}
