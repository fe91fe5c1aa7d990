/*
 * Lets the user pick a date, lists the parties returned for that date's birthdays and
 * anniversaries as selectable items, and sends a WhatsApp template greeting to each ticked party.
 * Changing SelectedDate or using a select or deselect command rebuilds the lists from the partner
 * service, so selection lives only in the ItemSelect objects. ExecuteSend runs the birthday pass,
 * then the anniversary pass. Each pass reloads the party and skips it if it has no phone, if its
 * stored day and month differ from the chosen date, or if a message of that type was already
 * recorded this year; otherwise it sends and records.
 */
using BusinessLayer;
using BusinessLayer.Interface;
using Common;
using CommonLib;
using EntityLayer;
using Red_Inventory_Management.Model;
using Red_Inventory_Management.Notifications;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using WhatsappSender;
using Aldavel.Model;
using Aldavel.Service;
using CommonInfo = Common.CommonInfo;

namespace Aldavel.ViewModel.Tables.Edit;

public class ReminderViewModel: BindableBase
{
	/// <summary>
	/// The two collections are created before RefreshList because the fill methods clear them
	/// first, and _managePartner is assigned earlier for the same reason. Both lists start with
	/// nothing selected.
	/// </summary>
	public ReminderViewModel(IManagePartners managePartner)
	{
		ShowHeader = false;
		SendCommand = new RelayCommand(ExecuteSend);
		_managePartner = managePartner;
		SelectAllPartyWithDOBCommand = new RelayCommand((_) =>
		{
			SelectAllPartyWithDOB();
		});
		DeselectAllPartyWithDOBCommand = new RelayCommand((_) =>
		{
			DeselectAllPartyWithDOB();
		});
		SelectAllPartyWithAnniversaryCommand = new RelayCommand((_) =>
		{
			SelectAllPartyWithAnniversary();
		});
		DeselectAllPartyWithAnniversaryCommand = new RelayCommand((_) =>
		{
			DeselectAllPartyWithAnniversary();
		});
		PartiesDateofBirth = new ObservableCollection<ItemSelect>();
		PartiesAnniversary = new ObservableCollection<ItemSelect>();
		RefreshList();
	}

	private void DeselectAllPartyWithAnniversary()
	{
		FillPartyWithAnniversary(false);
	}

	/// <summary>
	/// Select all rebuilds the list from a fresh query with every item ticked rather than toggling
	/// the existing items.
	/// </summary>
	private void SelectAllPartyWithAnniversary()
	{
		FillPartyWithAnniversary(true);
	}

	private void DeselectAllPartyWithDOB()
	{
		FillPartyWithDOB(false);
	}

	private void SelectAllPartyWithDOB()
	{
		FillPartyWithDOB(true);
	}

	public ICommand SendCommand { get; }
	public ICommand SelectAllPartyWithDOBCommand { get; }
	public ICommand DeselectAllPartyWithDOBCommand { get; }
	public ICommand SelectAllPartyWithAnniversaryCommand { get; }
	public ICommand DeselectAllPartyWithAnniversaryCommand { get; }
	public ObservableCollection<ItemSelect> PartiesDateofBirth { get; set; }
	public ObservableCollection<ItemSelect> PartiesAnniversary { get; set; }
	private bool _showHeader;
	private IManagePartners _managePartner;
    public bool ShowHeader
	{
		get => _showHeader;
		set => SetProperty(ref _showHeader, value);
    }
	/// <summary>
	/// Public field; assigning it directly raises no change notice and does not refresh the lists,
	/// unlike the SelectedDate setter.
	/// </summary>
	public DateTime _selectedDate = DateTime.Now;
	public DateTime SelectedDate
	{
		get => _selectedDate;
		// Every date change reloads both lists unticked, so choices made for the previous date are
		// dropped.
		set
		{
			SetProperty(ref _selectedDate, value);
			RefreshList();
		}
	}

	private void RefreshList()
	{
		FillPartyWithAnniversary(false);
		FillPartyWithDOB(false);
	}

	/// <summary>
	/// Clears and refills the same ObservableCollection instance, so a bound view stays attached to
	/// it.
	/// </summary>
	private void FillPartyWithDOB(bool selected)
	{
		PartiesDateofBirth.Clear();
		var parties = _managePartner.ListPartnersWithSelDateOfBirth(_selectedDate);
		foreach (var item in parties)
		{
			PartiesDateofBirth.Add(new ItemSelect() { IsSelected = selected, Name = item.Name, Id = item.Id });
		}
	}

	private void FillPartyWithAnniversary(bool selected)
	{
		var parties = _managePartner.ListPartnersWithSelAnniversary(_selectedDate);
		PartiesAnniversary.Clear();
		foreach (var item in parties)
		{
			PartiesAnniversary.Add(new ItemSelect() { IsSelected = selected, Name = item.Name, Id = item.Id });
		}
	}

	/// <summary>
	/// Both passes run even if only one list has ticks; an unticked list just yields zero counts.
	/// </summary>
	private void ExecuteSend(object parameter)
	{
		UiServices.SetBusyState();
		var sortData = GetSortData();
		var parties = _managePartner.ListPartners("", 0, int.MaxValue, sortData);
		if (!PartiesDateofBirth.Any(a => a.IsSelected) && !PartiesAnniversary.Any(a => a.IsSelected))
		{
			NotificationProvider.Info(CommonInfo.Caption, "Please select the party.");
			return;
		}
		var dateTime = _selectedDate.Date;
		int sentDOBWishCount = 0;
		int sentAnniversaryWishCount = 0;
		int alreadyDOBSentCount = 0;
		int alreadyAnniversarySentCount = 0;
		sentDOBWishCount = SendBirthdayMessages(dateTime, out alreadyDOBSentCount);
		sentAnniversaryWishCount = SendAnniversaryMessages(dateTime, out alreadyAnniversarySentCount);

		// Only one sent-count notice is shown, and birthday wins: with 2 birthday and 1
		// anniversary sent, only "2 birthday message sent." appears. Already-sent counts are
		// reported only when nothing was sent in either pass.
		if (sentDOBWishCount > 0)
		{
			NotificationProvider.Info(CommonInfo.Caption, sentDOBWishCount + " birthday message sent.");
		}
		else if (sentAnniversaryWishCount > 0)
		{
			NotificationProvider.Info(CommonInfo.Caption, sentAnniversaryWishCount + " anniversary message sent.");
		}
		else
		{
			if (alreadyDOBSentCount > 0)
				NotificationProvider.Info(CommonInfo.Caption, alreadyDOBSentCount + " birthday messages already sent.");
			if (alreadyAnniversarySentCount > 0)
				NotificationProvider.Info(CommonInfo.Caption, alreadyAnniversarySentCount + " anniverary messages already sent.");
		}
		return;
	}

	/// <summary>
	/// Returns how many anniversary messages were sent and, through alreadySent, how many selected
	/// parties already had one this year. A party with no phone is listed and skipped before the
	/// date check.
	/// </summary>
	private int SendAnniversaryMessages(DateTime dateTime, out int alreadySent)
	{
		List<string> partiesWithoutPhoneNumber = new List<string>();
		int sentMessageCount = 0;
		alreadySent = 0;
		foreach (var item in this.PartiesAnniversary)
		{
			if (!item.IsSelected)
				continue;
			PartnerEntity party = _managePartner.GetParty(item.Id).FirstOrDefault();
			if (string.IsNullOrEmpty(party.Phone))
			{
				partiesWithoutPhoneNumber.Add(party.Name);
				continue;
			}
			// A missing date becomes DateTime.MinValue, day 1 of month 1, so such a party passes
			// only when the chosen date is day 1 of month 1. Only day and month are compared, not
			// year.
			if (party.AnniversaryDate.GetValueOrDefault().Day != dateTime.Day) continue;
			if (party.AnniversaryDate.GetValueOrDefault().Month != dateTime.Month) continue;
			// The already-sent check uses the current clock year, not the year of the chosen date.
			if (!IsAlreadySent(item.Id, DateTime.Now.Year, MessageType.Anniversary))
			{
				// The send runs on a worker thread and is waited for, so the count goes up only
				// when delivery worked.
				bool sent = false;
				try
				{
					sent = Task.Run(async () =>
					{
						return await SendMessage("oneness_anniversary_reminder", party.Phone, item.Name, MessageType.Anniversary, item.Id);
					}).GetAwaiter().GetResult();
				}
				catch (Exception ex)
				{
					NotificationProvider.Info(CommonInfo.Caption, "Anniversary message could not be sent to " + item.Name + ". " + ex.Message);
				}
				if (sent)
					sentMessageCount++;
			}
			else {
				alreadySent++;
			}

		}
		if (partiesWithoutPhoneNumber.Count > 0)
		{
			NotificationProvider.Info(CommonInfo.Caption, "Some parties does not have phone number." + string.Join(',', partiesWithoutPhoneNumber));
		}
		return sentMessageCount;
	}

	/// <summary>
	/// Follows the same flow as SendAnniversaryMessages over the birthday list, comparing
	/// DateOfBirth and using MessageType.Birthday.
	/// </summary>
	private int SendBirthdayMessages(DateTime dateTime, out int alreadySent)
	{
		List<string> partiesWithoutPhoneNumber = new List<string>();
		int sentMessageCount = 0;
		alreadySent = 0;
		foreach (var item in this.PartiesDateofBirth)
		{
			if (!item.IsSelected)
				continue;
			PartnerEntity party = _managePartner.GetParty(item.Id).FirstOrDefault();
			if (string.IsNullOrEmpty(party.Phone))
			{
				partiesWithoutPhoneNumber.Add(party.Name);
				continue;
			}
			if (party.DateOfBirth.GetValueOrDefault().Day != dateTime.Day) continue;
			if (party.DateOfBirth.GetValueOrDefault().Month != dateTime.Month) continue;
			if (!IsAlreadySent(item.Id, DateTime.Now.Year, MessageType.Birthday))
			{
				bool sent = false;
				try
				{
					// GetAwaiter().GetResult() blocks the calling thread and rethrows the task's
					// own exception rather than an AggregateException, so the catch below sees the
					// underlying message.
					sent = Task.Run(async () =>
					{
						return await SendMessage("oneness_birthday_reminder", party.Phone, item.Name, MessageType.Birthday, item.Id);
					}).GetAwaiter().GetResult();
				}
				catch (Exception ex)
				{
					// A failure only raises a notice; the party is counted neither as sent nor as
					// already sent.
					NotificationProvider.Info(CommonInfo.Caption, "Birthday message could not be sent to " + item.Name + ". " + ex.Message);
				}
				if (sent)
					sentMessageCount++;
			}
			else
			{
				alreadySent++;
			}
		}

		if (partiesWithoutPhoneNumber.Count > 0)
		{
			NotificationProvider.Info(CommonInfo.Caption, "Some parties does not have phone number." + string.Join(',', partiesWithoutPhoneNumber));
		}
		return sentMessageCount;
	}


	private bool IsAlreadySent(string partyId, int year, MessageType messageType)
	{
		return ManageSentMessage.IsMessageAlreadySent(partyId, year, messageType);
	}




	/// <summary>
	/// Builds a template payload with a single body parameter, the party's display name, and posts
	/// it through WhatsAppServiceUsingMeta. A SentMessageEntity is stored only when that call
	/// returns true, with the same party id and message type that IsAlreadySent later passes to
	/// ManageSentMessage.
	/// </summary>
	private async Task<bool> SendMessage(string templateName, string recipientNumber, string name, MessageType messageType, string partyId)
	{
		WhatsAppServiceUsingMeta whatsApp = new WhatsappSender.WhatsAppServiceUsingMeta();
		List<string> parameterTexts = new List<string> { name };

		List<dynamic> components = null;

		// Body component
		if (parameterTexts != null && parameterTexts.Count > 0)
		{
			var bodyParameters = parameterTexts.Select(p => new { type = "text", text = p }).ToList<dynamic>();
			components = bodyParameters;
		}

		var compnents = new List<object>();

		// Body only
		if (components != null)
			compnents.Add(new { type = "body", parameters = components });


		var payload = new
		{
			messaging_product = "whatsapp",
			to = recipientNumber,
			type = "template",
			template = new
			{
				name = templateName,
				language = new { code = "en_US" },
				components = new object[] {
					new
					{
						type = "body",
						parameters = new object[]{ new{ type = "text",
                                   text = parameterTexts[0]}}
					}
				}
			}
		};
		var site = await whatsApp.SendWhatsAppTemplateAsync(recipientNumber, "<WHATSAPP_ACCESS_TOKEN>", payload);
		if (site)
		{
			// Message holds the anonymous payload's ToString text, which lists property names and
			// values rather than JSON.
			ManageSentMessage.NewMessage(new SentMessageEntity
			{
				Id = Guid.NewGuid().ToString(),
				Message = payload.ToString(),
				MessageType = messageType,
				ReceipientName = name,
				ReceipientPartyId = partyId,
				SentDate = DateTime.Now
			});
		}
		return site;

	}



	/// <summary>
	/// Sets the sort order for the full partner listing in ExecuteSend: by Name, ascending.
	/// </summary>
	private static PagingControlProject.SortData GetSortData()
	{
		return new PagingControlProject.SortData("Name", System.ComponentModel.ListSortDirection.Ascending, "");
	}
}
