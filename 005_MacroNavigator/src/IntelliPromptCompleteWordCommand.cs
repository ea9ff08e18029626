using ActiproSoftware.SyntaxEditor;
using ActiproSoftware.SyntaxEditor.Commands;


namespace MacroNavigator {
	/// <summary>
	/// A custom edit command to override the "complete word" action.
	/// </summary>
	public class IntelliPromptCompleteWordCommand : EditCommand {
		/// <summary>
		/// Executes the command.
		/// </summary>
		/// <param name="context">The context.</param>
		public override void Execute(EditCommandContext context) {
			// Assigning Text replaces the entire document, not just the current word; no
			// completion list appears.
			context.SyntaxEditor.Text = "";
		}
	}
}
