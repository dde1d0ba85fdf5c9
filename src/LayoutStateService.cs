/*
 * Observable layout state shared by UI components. Every setter stores the new value and raises
 * OnChange only when it differs from the old one, so subscribers react once per actual change.
 * Client initialization runs through BeginClientInitialization and CompleteClientInitialization,
 * which set the private IsClientInitializing flag and its message.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Volo.Abp.DependencyInjection;

namespace Oblalix.Web.Common;

public class LayoutStateService
{
    private WebsiteProfileModel _websiteProfile;
    private string _appTitle;
    private bool _isLoading;
    private string _currentTenantName;
    private string _webRootPath;
    private bool? _mobileDeviceAccess;
    private string _auxiliaryTitle;
    private bool _isClientInitializing;

    /// <summary>
    /// Invoked synchronously on the setter's thread after the field changes; handlers stay
    /// referenced until they unsubscribe.
    /// </summary>
    public event Action OnChange;

    public WebsiteProfileModel WebsiteProfile
    {
        get => _websiteProfile;
        set
        {
            // WebsiteProfileModel has no equality override, so this compares references. A new
            // object with equal values still notifies, while changing fields of the current object
            // does not.
            if (_websiteProfile != value)
            {
                _websiteProfile = value;
                NotifyStateChanged();
            }
        }
    }

    public string AppTitle
    {
        get => _appTitle;
        set
        {
            // Strings compare by value, so assigning equal text raises nothing.
            if (_appTitle != value)
            {
                _appTitle = value;
                NotifyStateChanged();
            }
        }
    }

    public bool IsLoading
    {
        get
        {
            return _isLoading;
        }
        set
        {
            if (_isLoading != value)
            {
                _isLoading = value;
                NotifyStateChanged();
            }
        }
    }

    public string CurrentTenantName
    {
        get
        {
            return _currentTenantName;
        }
        set
        {
            if (_currentTenantName != value)
            {
                _currentTenantName = value;
                NotifyStateChanged();
            }
        }
    }

    public string WebRootPath
    {
        get
        {
            return _webRootPath;
        }
        set
        {
            if (_webRootPath != value)
            {
                _webRootPath = value;
                NotifyStateChanged();
            }
        }
    }

    public bool? MobileDeviceAccess
    {
        get
        {
            return _mobileDeviceAccess;
        }
        set
        {
            // null, true and false are three distinct states, and moving between any two of them
            // notifies.
            if (_mobileDeviceAccess != value)
            {
                _mobileDeviceAccess = value;
                NotifyStateChanged();
            }
        }
    }

    public string AuxiliaryTitle
    {
        get
        {
            return _auxiliaryTitle;
        }
        set
        {
            if (_auxiliaryTitle != value)
            {
                _auxiliaryTitle = value;
                NotifyStateChanged();
            }
        }
    }

    public bool IsClientInitializing
    {
        get
        {
            return _isClientInitializing;
        }
        private set
        {
            if (_isClientInitializing != value)
            {
                _isClientInitializing = value;
                NotifyStateChanged();
            }
        }
    }

    /// <summary>
    /// A null or blank message keeps the previous one, so a custom message persists into later
    /// initializations.
    /// </summary>
    public string ClientInitializationMessage { get; private set; } = "loading…";

    public void BeginClientInitialization(string message = null)
    {
        if (!string.IsNullOrWhiteSpace(message))
        {
            // Changing the message raises no event by itself. The flag change below does, unless
            // initialization was already under way.
            ClientInitializationMessage = message;
        }

        IsClientInitializing = true;
    }

    public void CompleteClientInitialization()
    {
        IsClientInitializing = false;
    }

    private void NotifyStateChanged() => OnChange?.Invoke();
}
