/*
 * Prompts the user for a name in a modal NameObjectDialogView and keeps the entered name when the
 * dialog is accepted. The optional settings (validation, invalid strings, prefilled name, caption,
 * character limit) are plain properties that are read only when ShowDialog builds the view model,
 * so they must be set before that call.
 */
using System.Collections.Generic;
using UserInterfaceLibrary.Dialog;
using System.Windows;
using System.ComponentModel.DataAnnotations;
using UtilitiesLib.Extensions;

namespace UserInterfaceLibrary.WindowServices;

public class NameObjectDialog : IWindowDialogService
{
	private string m_Title;
	private string m_Header;
	private string m_OriginalName;
	private string m_ObjectName;
	private Style m_WindowStyle;
	private bool m_Result;
	public bool Result { get { return m_Result; } }
	public string ObjectName { get { return m_ObjectName; } }
	public bool IgnoreCase { get; set; }
	public IEnumerable<ValidationAttribute> AdditionalOnEditableNameValidation { get; set; }
	public IEnumerable<string> InvalidStrings { get; set; }
	public string InvalidStringsErrorMessage { get; set; }
	public string PrePopulatedName { get; set; } = string.Empty;
	public string NameCaption { get; set; } = string.Empty;
	public int CharacterLimit { get; set; } = int.MaxValue;

	internal NameObjectDialog(string title, string header, Style windowStyle, string originalName = null)
	{
		m_Title = title;
		m_Header = header;
		m_OriginalName = originalName;
		m_WindowStyle = windowStyle;
		// ObjectName starts empty and is overwritten only by an accepted, non-empty entry;
		// otherwise it keeps its current value, which may come from an earlier call.
		m_ObjectName = string.Empty;
	}

	public void ShowDialog()
	{
		var window = new NameObjectDialogView();

		window.Style = m_WindowStyle;

		window.DataContext = new NameObjectDialogViewModel(m_Title, m_Header,
														   m_OriginalName, InvalidStrings,
														   InvalidStringsErrorMessage,
														   IgnoreCase, AdditionalOnEditableNameValidation,
														   PrePopulatedName, NameCaption, CharacterLimit, true);

		// The view model is kept so that the typed name can be read back after the modal window
		// closes.
		NameObjectDialogViewModel vm = (NameObjectDialogViewModel)window.DataContext;
		m_Result = window.ShowDialog().GetValueOrDefault(); // window.DialogResult is a bool? so when it is not defined we need to default to false.

		if (m_Result && vm.ObjectName.NotNullOrEmpty())
		{
			m_ObjectName = vm.ObjectName;
		}
	}
}
