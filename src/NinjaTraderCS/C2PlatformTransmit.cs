/*
 * Adds an on/off entry to the Control Center's "New" menu that starts and stops a
 * PlatformTransmitManager, which sends initialization, runs timers, registers callbacks and sends
 * positions. When the Control Center window is created, the add-on stores its dispatcher on the
 * manager, adds a separator and the menu item, and subscribes to account status updates.
 * Destroying that window undoes these steps. Each click loads settings from an INI file through
 * PlatformTransmitComManager and may show a dialog for the API key. It then flips mbManagerStarted
 * together with the item's header, colour and icon. plannedStopPlatformTransmit lets other code
 * run the same toggle on the UI thread.
 */
using System;

namespace NinjaTrader.Custom.AddOns
{
	/// <summary>
	/// EVVEREL PlatformTransmit Add-On
	/// </summary>
	public class C2PlatformTransmit : NinjaTrader.NinjaScript.AddOnBase
	{
		#region Variables
		
		/// <summary>
		/// Set on every successful click, from the dialog or from the INI settings, before the
		/// manager is started or stopped.
		/// </summary>
		internal string                           msC2APIKey = "";
		private string                            msPTVersion = "";
		/// <summary>
		/// Copied from the INI settings only on the start path, so it keeps the value read at the
		/// last start.
		/// </summary>
		internal bool                             mbDoNotShowDialogInitialization;
		
		/// <summary>
		/// Both headers hold the same text, so the on/off state shows only through the foreground
		/// colour and the dot icon.
		/// </summary>
		private string                            msPlatformTransmitNameOn = "EVVEREL PlatformTransmit";
		private string                            msPlatformTransmitNameOff = "EVVEREL PlatformTransmit";
		
		private System.Windows.Media.Color        mMenuColorForegroundOn = System.Windows.Media.Colors.Green;
		private System.Windows.Media.Color        mMenuColorForegroundOff = System.Windows.Media.Color.FromRgb(50, 50, 50);

        private NinjaTrader.Gui.Tools.NTMenuItem  mpC2MenuItem;
		private NinjaTrader.Gui.Tools.NTMenuItem  mpNewMenuItem;
		private System.Windows.Controls.Separator mpSeparator;
		
		/// <summary>
		/// Null whenever nothing is transmitting, because endPlatformTransmit clears it after
		/// tearing the manager down.
		/// </summary>
		private PlatformTransmitNT8.PlatformTransmitManager mpManager;
		/// <summary>
		/// Tracks the menu toggle and selects which branch menuItem_Click takes.
		/// </summary>
		private bool											mbManagerStarted = false;
		#endregion

		#region OnStateChange()
		protected override void OnStateChange()
		{
			if (State == NinjaTrader.NinjaScript.State.SetDefaults)
			{
				Description = "NinjaTrader 8 Add-On";
				Name = "C2PlatformTransmit";
			}
			else if (State == NinjaTrader.NinjaScript.State.Configure)
			{
			}
			else if (State == NinjaTrader.NinjaScript.State.Terminated)
			{
				// Ending on Terminated stops timers, removes callbacks and sends deinitialization
				// before the add-on goes away; this does nothing if it was never started.
				endPlatformTransmit();
				try
				{
					mbManagerStarted = false;
				}
				catch (SystemException e)
				{
					PlatformTransmitNT8.PlatformTransmitManager.showException(e);
				}
			}
		}
		#endregion
		
		/****************************************
		Creating tab
		******************/
		#region OnWindowCreated()
		protected override void OnWindowCreated(System.Windows.Window window)
		{
			// OnWindowCreated runs for every window, and only the Control Center gets the menu
			// item.
			NinjaTrader.Gui.ControlCenter cc = window as NinjaTrader.Gui.ControlCenter;
			if (cc == null)
				return;
			
			/* We need to use the dispacher in a thread, so we save it in a static variable of the manager. */
			PlatformTransmitNT8.PlatformTransmitManager.mDispacher = cc.Dispatcher;
			
			// Reference the "New" menu of the Control Center
			mpNewMenuItem = NinjaTrader.NinjaScript.Extensions.FindFirst(cc, "ControlCenterMenuItemNew") as NinjaTrader.Gui.Tools.NTMenuItem;
			// If the "New" menu is not found, no item is added and no account subscription is
			// made.
			if (mpNewMenuItem == null)
				return;
			
			// Separator in menu
			mpSeparator = new System.Windows.Controls.Separator();
			// If the resource is missing, the as cast gives null and the separator keeps its
			// default style.
			mpSeparator.Style = (System.Windows.Application.Current.TryFindResource("MainMenuSeparator") as System.Windows.Style);
			
			// Add "EVVEREL PlatformTransmit" menu item
			mpC2MenuItem = new NinjaTrader.Gui.Tools.NTMenuItem();
			mpC2MenuItem.Header = msPlatformTransmitNameOff;
			mpC2MenuItem.Style = (System.Windows.Application.Current.TryFindResource("MainMenuItem") as System.Windows.Style);

			mpC2MenuItem.Foreground = new System.Windows.Media.SolidColorBrush(mMenuColorForegroundOff);
			
			// Append the menu item at the end, preceded by the separator
			mpNewMenuItem.Items.Insert(mpNewMenuItem.Items.Count, mpC2MenuItem);
			// Count - 1 puts the separator just before the item that was just appended. For
			// example, with 5 existing entries the item goes to index 5, and the separator then
			// takes index 5 and pushes the item to index 6.
			mpNewMenuItem.Items.Insert(mpNewMenuItem.Items.Count - 1, mpSeparator);

			mpC2MenuItem.Click += new System.Windows.RoutedEventHandler(menuItem_Click);
			
			// This is a static event, so the handler must be removed in OnWindowDestroyed or it
			// keeps firing.
			NinjaTrader.Cbi.Account.AccountStatusUpdate += onAccountStatusUpdate;
		}
		#endregion
		
		/*************************************************
		Destroying tab
		****************/
		#region OnWindowDestroyed()
		protected override void OnWindowDestroyed(System.Windows.Window window)
		{
			// Returns unless this add-on put an item into a Control Center.
			if (mpC2MenuItem == null || !(window is NinjaTrader.Gui.ControlCenter))
				return;

			// Verify the exact tab menu it was added to
			if (mpNewMenuItem == null || !mpNewMenuItem.Items.Contains(mpC2MenuItem))
				return;
			
			// Unsubscribes only when the item is still in the menu, which matches the subscription
			// made in OnWindowCreated.
			NinjaTrader.Cbi.Account.AccountStatusUpdate -= onAccountStatusUpdate;
			
			// Remove event handler and remove tab menu item that was added
			mpC2MenuItem.Click -= menuItem_Click;
			mpNewMenuItem.Items.Remove(mpC2MenuItem);
			mpNewMenuItem.Items.Remove(mpSeparator);
            // Clearing the field makes any later call to OnWindowDestroyed return at the first
            // check.
            mpC2MenuItem = null;
			mpSeparator = null;
		}
		#endregion
		
		/*****************************
		OnMenuItemClick()
		
		Used to do actions when the button at the menu is clicked
		**********************/
		#region menuItem_Click()
		private void menuItem_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			try
			{
				// Stop path. It runs while transmitting, or when plannedStopPlatformTransmit calls
				// in.
				if (mbManagerStarted)
				{
					msPTVersion = PlatformTransmitCom.PlatformTransmitComManager.getVersionFromAssemblyFullName(typeof(PlatformTransmitCom.PlatformTransmitComManager).Assembly.FullName);
					PlatformTransmitCom.PlatformTransmitComManager lpCommonFormConfigurations = new PlatformTransmitCom.PlatformTransmitComManager(PlatformTransmitNT8.PlatformTransmitManager.mnSource, true);
					lpCommonFormConfigurations.getLiteComDataFromIniFile();
					// The dialog appears unless the INI asks to skip it and a key is stored. An
					// empty key always brings up the dialog.
					if (!lpCommonFormConfigurations.mbDoNotShowDialogInitialization || lpCommonFormConfigurations.msC2APIKey.Length == 0)
					{
						PlatformTransmitNT8.PlatformTransmitForm lpForm = new PlatformTransmitNT8.PlatformTransmitForm();
						lpForm.txtC2APIKey.Text = lpCommonFormConfigurations.msC2APIKey;
						// While stopping, the key is shown but cannot be edited.
						lpForm.txtC2APIKey.ReadOnly = true;
						lpForm.lblPTVersion.Text = "Version " + msPTVersion;
						lpForm.btnStartStop.BackColor = System.Drawing.Color.LimeGreen;
						lpForm.btnStartStop.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Green;
						lpForm.btnStartStop.Text = "STOP Transmitting...";
						System.Windows.Forms.DialogResult lnResult = lpForm.ShowDialog();
						// Cancelling leaves transmission running and changes no state.
						if (lnResult != System.Windows.Forms.DialogResult.OK)
						{
							return;
						}
						msC2APIKey = lpForm.txtC2APIKey.Text;
					}
					else
					{
						msC2APIKey = lpCommonFormConfigurations.msC2APIKey;
					}
					// The manager is torn down first, and only then are the flag and the menu set
					// to off.
					endPlatformTransmit();
					mbManagerStarted = false;
					mpC2MenuItem.Header = msPlatformTransmitNameOff;
					mpC2MenuItem.Icon = "";
					mpC2MenuItem.Foreground = new System.Windows.Media.SolidColorBrush(mMenuColorForegroundOff);
				}
				
				else
				{
					msPTVersion = PlatformTransmitCom.PlatformTransmitComManager.getVersionFromAssemblyFullName(typeof(PlatformTransmitCom.PlatformTransmitComManager).Assembly.FullName);
					PlatformTransmitCom.PlatformTransmitComManager lpCommonFormConfigurations = new PlatformTransmitCom.PlatformTransmitComManager(PlatformTransmitNT8.PlatformTransmitManager.mnSource, true);
					lpCommonFormConfigurations.getLiteComDataFromIniFile();
					// Start path: the key is editable here, and the INI skip flag is copied into
					// this instance.
					mbDoNotShowDialogInitialization = lpCommonFormConfigurations.mbDoNotShowDialogInitialization;
					if (!lpCommonFormConfigurations.mbDoNotShowDialogInitialization || lpCommonFormConfigurations.msC2APIKey.Length == 0)
					{
						PlatformTransmitNT8.PlatformTransmitForm lpForm = new PlatformTransmitNT8.PlatformTransmitForm();
						lpForm.txtC2APIKey.Text = lpCommonFormConfigurations.msC2APIKey;
						lpForm.txtC2APIKey.ReadOnly = false;
						lpForm.lblPTVersion.Text = "Version " + msPTVersion;
						lpForm.btnStartStop.BackColor = System.Drawing.Color.Gainsboro;
						lpForm.btnStartStop.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Silver;
						lpForm.btnStartStop.Text = "START Transmitting...";
						System.Windows.Forms.DialogResult lnResult = lpForm.ShowDialog();
						if (lnResult != System.Windows.Forms.DialogResult.OK)
						{
							return;
						}
						msC2APIKey = lpForm.txtC2APIKey.Text;
					}
					else
					{
						msC2APIKey = lpCommonFormConfigurations.msC2APIKey;
					}
					// The key is stored before the manager is built with this instance. The flag
					// and menu switch to on even if startPlatformTransmit caught an exception.
					startPlatformTransmit();
					mbManagerStarted = true;
					mpC2MenuItem.Header = msPlatformTransmitNameOn;
					mpC2MenuItem.Foreground = new System.Windows.Media.SolidColorBrush(mMenuColorForegroundOn);
					mpC2MenuItem.Icon = NinjaTrader.Gui.Tools.Icons.DrawDot;
					// The sound file path is built from the platform's install directory.
					PlaySound(NinjaTrader.Core.Globals.InstallDir + "\\sounds\\Connected.wav");
					// Called with false right after starting, so a stop is checked for as soon as
					// transmission begins.
					mpManager.checkIfPlannedStopIsNeeded(false);
				}
			}
			catch (SystemException t)
			{
				// Any SystemException from loading settings, the dialog or the start or stop calls
				// is shown through the manager, so the click handler never throws.
				PlatformTransmitNT8.PlatformTransmitManager.showException(t);
			}
		}
		#endregion
		
		#region onAccountStatusUpdate()
		/// <summary>
		/// Callbacks are re-added on every account status change while a manager exists. Positions
		/// are sent only when the account reports Connected.
		/// </summary>
		private void onAccountStatusUpdate(object sender, NinjaTrader.Cbi.AccountStatusEventArgs e)
		{
			if (mpManager != null)
			{
				mpManager.addCallbacks();
				if (e.Account.ConnectionStatus == NinjaTrader.Cbi.ConnectionStatus.Connected)
				{
					mpManager.sendPositions();
				}
			}
		}
		#endregion
		
		#region startPlatformTransmit()
		private void startPlatformTransmit()
		{
			try
			{
				// Returns early if a manager already exists, so a second start cannot create a
				// duplicate manager.
				if (mpManager != null)
				{
					return;
				}
				mpManager = new PlatformTransmitNT8.PlatformTransmitManager(this);
				// Start order is initialization, then timers, then callbacks; endPlatformTransmit
				// stops timers and removes callbacks before it sends deinitialization.
				mpManager.sendInitialization();
				mpManager.startTimers();
				mpManager.addCallbacks();
			}
			catch (Exception e)
			{
				PlatformTransmitNT8.PlatformTransmitManager.showException(e);
			}
		}
		#endregion
		
		#region endPlatformTransmit()
		private void endPlatformTransmit()
		{
			try
			{
				if (mpManager == null)
				{
					return;
				}
				mpManager.stopTimers();
				mpManager.removeCallbacks();
				mpManager.sendDeinitialization();
				// Clearing the reference lets a later start build a fresh manager.
				mpManager = null;
			}
			catch (Exception e)
			{
				PlatformTransmitNT8.PlatformTransmitManager.showException(e);
			}
		}
		#endregion

		#region plannedStopPlatformTransmit()
		/// <summary>
		/// Public, so other code can trigger the toggle. When transmission is on, this stops it,
		/// and the stop may still show the dialog.
		/// </summary>
		public void plannedStopPlatformTransmit()
		{
			// Does nothing until a Control Center has stored its dispatcher.
			if (PlatformTransmitNT8.PlatformTransmitManager.mDispacher != null)
			{
				// Invoke runs the click handler synchronously on the UI thread with null sender
				// and args, which the handler never reads.
				PlatformTransmitNT8.PlatformTransmitManager.mDispacher.Invoke(new System.Windows.Forms.MethodInvoker(() => menuItem_Click(null, null)));
			}
		}
		#endregion
	}
}
