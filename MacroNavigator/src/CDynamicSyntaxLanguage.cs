/*
 * Extends the editor's dynamic outlining language with code folding, a default line-comment
 * delimiter and IntelliPrompt pop-ups for a macro language whose objects are written as OBJ[n] or
 * DEV[n].OBJ[n]. The editor calls the overrides as hooks: outlining asks GetTokenOutliningAction
 * per token and SetOutliningNodeCollapsedText per node, while the trigger handler inspects the
 * tokens before the caret to pick which member list or parameter text to show. No instance state
 * is kept; every pop-up path works on the editor's own IntelliPrompt MemberList or
 * ParameterInfo.Info. Each path clears that collection before refilling it, so the result of one
 * trigger never mixes with the last one. The parameter-index handler rebuilds the same text that
 * the ParameterInfoTrigger branch first produced, so the two must be edited together.
 */
using ActiproSoftware.Collections.Specialized;
using ActiproSoftware.SyntaxEditor;
using ActiproSoftware.SyntaxEditor.Addons.Dynamic;
using System;
using System.Linq;
using System.Windows.Forms;

namespace MacroNavigator
{
	/// <summary>
	/// A complex dynamic syntax language capable of producing line comment, block comment, outlining, and brace matching services.
	/// </summary>
	public class CDynamicSyntaxLanguage : DynamicOutliningSyntaxLanguage
	{

		/// <summary>
		/// Initializes a new instance of the CDynamicSyntaxLanguage class.
		/// </summary>
		public CDynamicSyntaxLanguage() {}

		/// <summary>
		/// Initializes a new instance of the CDynamicSyntaxLanguage class.
		/// </summary>
		/// <param name="key">The language's key.</param>
		/// <param name="secure">Whether this language is compiled as secure or non-secure.</param>
		public CDynamicSyntaxLanguage(string key, bool secure) : base(key, secure) {}

		/// <summary>
		/// Returns outlining information for the specified token.
		/// </summary>
		/// <param name="tokenStream">The TokenStream to peek with.</param>
		/// <param name="outliningKey">An OutliningNodeCollection key to bind to.</param>
		/// <param name="tokenAction">An OutliningNodeAction key indicating how the token should affect the node's scope.</param>
		public override void GetTokenOutliningAction(TokenStream tokenStream, ref string outliningKey, ref OutliningNodeAction tokenAction) 
		{
			// Peek looks at the current token without moving the stream, so the caller that drives
			// outlining keeps control of the position.
			IToken token = tokenStream.Peek();
			// Braces open and close "CodeBlock" nodes and the comment delimiters open and close
			// "MultiLineComment" nodes; a Start is paired with a later End of the same key. Any
			// other token key leaves both ref arguments as the caller passed them in.
			switch (token.Key) {
				case "OpenCurlyBraceToken":
					outliningKey = "CodeBlock";
					tokenAction = OutliningNodeAction.Start;
					break;
				case "CloseCurlyBraceToken":
					outliningKey = "CodeBlock";
					tokenAction = OutliningNodeAction.End;
					break;
				case "MultiLineCommentStartToken":
					outliningKey = "MultiLineComment";
					tokenAction = OutliningNodeAction.Start;
					break;
				case "MultiLineCommentEndToken":
					outliningKey = "MultiLineComment";
					tokenAction = OutliningNodeAction.End;
					break;
			}
		}

		/// <summary>
		/// Resets the LineCommentDelimiter property to its default.
		/// </summary>
		public override void ResetLineCommentDelimiter() 
		{
			// This literal must match the one compared in ShouldSerializeLineCommentDelimiter, or
			// a reset value would still be written out as a change.
			this.LineCommentDelimiter = "//";
		}

		/// <summary>
		/// Returns whether the LineCommentDelimiter property should be serialized.
		/// </summary>
		/// <returns></returns>
		public override bool ShouldSerializeLineCommentDelimiter() 
		{
			// Returns false only while the delimiter still equals the default set by
			// ResetLineCommentDelimiter, so an unchanged "//" is not persisted.
			return (this.LineCommentDelimiter != "//");
		}

		/// <summary>
		/// Called when a TriggerActivated event is fired from the SyntaxEditor control.
		/// </summary>
		/// <param name="syntaxEditor">The source SyntaxEditor control.</param>
		/// <param name="e">An TriggerEventArgs that contains information about the trigger key input.</param>
		protected override void OnSyntaxEditorTriggerActivated(SyntaxEditor syntaxEditor, TriggerEventArgs e) 
		{
			// Three trigger keys are handled; a trigger with any other key falls through the
			// switch and does nothing.
			switch (e.Trigger.Key) {
				case "MemberListTrigger":
					{
                        int result;
						// The member list belongs to the editor and is shared with the
						// AutoReplaceTrigger branch and IntelliPromptCompleteWord, which is why it
						// is reset and cleared before use.
						IntelliPromptMemberList mList = syntaxEditor.IntelliPrompt.MemberList;

						mList.ResetAllowedCharacters();
						mList.ImageList = SyntaxEditor.ReflectionImageList;
                        // The same value 19 is passed as the second argument of every item below,
                        // so all entries in this list get one shared value from here.
                        result = 19;

						// Clearing first keeps items from an earlier pop-up out of this one; if
						// nothing matches later, the list stays empty and is not shown.
						mList.Clear();

						// The stream starts at the token that covers the character just before the
						// caret; the loop below reads backward from there.
						TokenStream ts2 = syntaxEditor.Document.GetTokenStream(syntaxEditor.Document.Tokens.IndexOf(syntaxEditor.SelectedView.Selection.EndOffset - 1));

                        // Slot 0 holds the object name nearest the caret, or after a full
                        // two-level match the outer name; slot 1 then holds the inner name. An
                        // empty string means no name was found for that slot.
                        string[] BACnetILObject = {"", ""};
                        // Entry i is compared with the i-th token read backward; an empty entry
                        // accepts any token, such as an index value, and entry 0 is never compared
                        // because step 0 is handled on its own.
                        string[] DevIDPattern = { "CloseSquareBraceToken", "", "OpenSquareBraceToken", "BACnetObjectToken", "PunctuationToken", "CloseSquareBraceToken", "", "OpenSquareBraceToken", "BACnetObjectToken" };

                        int i = 0;
                        IToken t = null;
                        // The scan stops at the start of the document or after nine tokens,
                        // whichever comes first. For DEV[5].BI[3] read backward from its last ']',
                        // with each piece one token, steps 0 to 8 see ']', '5'-style index, '[',
                        // 'BI', '.', ']', '5', '[', 'DEV' and the loop ends with i at 9.
                        while (ts2.Position > 0 && i < 9)
                        {
                            t = ts2.ReadReverse();
                            // An object token read first means the caret follows a bare name such
                            // as THIS; its text is kept and the loop exits with i still 0. Any
                            // other token at step 0 is accepted without a check.
                            if (i == 0)
                            {
                                if (t.Key == "BACnetObjectToken")
                                {
                                    BACnetILObject[0] = syntaxEditor.Document.GetTokenText(t);
                                    break;
                                }
                            }
                            else if (DevIDPattern[i] != "")
                            {
                                if (t.Key != DevIDPattern[i])
                                {
                                    // A mismatch at step 4 means the single OBJ[n] form ended
                                    // there, so the loop stops with i at 4 and slot 0 keeping the
                                    // name read at step 3.
                                    if (i == 4)
                                        break;                                                                        
                                    {
                                        // The braces above form their own block, reached only when
                                        // i is not 4; setting i to 10 marks a broken pattern so
                                        // the check after the loop returns without showing
                                        // anything.
                                        i = 10;
                                        break;
                                    }                                    
                                }                                                                
                            }
                            // Names are recorded for steps 1 to 7 only; the outer name read at
                            // step 8 is not written here, so slot 0 still holds the inner name
                            // until the swap below.
                            if (i < 8)
                                if (t.Key == "BACnetObjectToken")
                                    BACnetILObject[0] = syntaxEditor.Document.GetTokenText(t);
                            i++;
                        }
                        if (i > 9)
                            return;
                        // i equal to 9 means the whole DEV[n].OBJ[n] form matched; the inner name
                        // moves to slot 1 and t, still the last token read, supplies the outer
                        // name for slot 0.
                        if (i == 9)
                        {
                            BACnetILObject[1] = string.Copy(BACnetILObject[0]);
                            BACnetILObject[0] = syntaxEditor.Document.GetTokenText(t);
                        }                        
                   
						// When the scan ended at the document start, slot 0 may be empty or hold a
						// partial match, and those cases reach the default branch or a guard below
						// that adds nothing.
						switch (BACnetILObject[0]) 
						{
			                case "DEV": // Network_Device_Interface_Struct
								// A bare DEV directly before the caret leaves i at 0 and gets no
								// items; i must be above 0, meaning DEV was reached through the
								// indexed form.
								if (i > 0)
								switch (BACnetILObject[1]) 
								{
				                    // Slot 1 is empty when DEV[n] stood alone (i stopped at 4, or
				                    // the scan hit the document start), so the device-level
				                    // members are offered.
				                    case "":                                                        
										mList.Add(new IntelliPromptMemberListItem("BI",                 result, "Network_BI_Interface_Struct <b>Network_Device_Interface_Struct.BI</b><br/><span style='color: Green'>Remote Binary Input object.</span>", "BI", ""));
                                        mList.Add(new IntelliPromptMemberListItem("BO",                 result, "Network_BO_Interface_Struct <b>Network_Device_Interface_Struct.BO</b><br/><span style='color: Green'>Remote Binary Output object.</span>", "BO", ""));
										mList.Add(new IntelliPromptMemberListItem("AV",                 result, "Network_AV_Interface_Struct <b>Network_Device_Interface_Struct.AV</b><br/><span style='color: Green'>Remote Analog Value object.</span>", "AV", ""));
										mList.Add(new IntelliPromptMemberListItem("BV",                 result, "Network_BV_Interface_Struct <b>Network_Device_Interface_Struct.BV</b><br/><span style='color: Green'>Remote Binary Value object.</span>", "BV", ""));
										mList.Add(new IntelliPromptMemberListItem("IV",                 result, "Network_IV_Interface_Struct <b>Network_Device_Interface_Struct.IV</b><br/><span style='color: Green'>Remote Integer Value object.</span>", "IV", ""));
                                        mList.Add(new IntelliPromptMemberListItem("Status",             result, "BACNET_DEVICE_STATUS <b>Network_Device_Interface_Struct.Status</b><br/><span style='color: Green'>Get remote device status.</span>", "Status", ""));
										mList.Add(new IntelliPromptMemberListItem("Alarm",              result, "<span style='color: Blue'>bool</span> <b>Network_Device_Interface_Struct.Alarm</b><br/><span style='color: Green'>Get remote device alarm state.</span>", "Alarm", ""));
										mList.Add(new IntelliPromptMemberListItem("Fail",               result, "<span style='color: Blue'>bool</span> <b>Network_Device_Interface_Struct.Fail</b><br/><span style='color: Green'>Get remote device fail state.</span>", "Fail", ""));										
										mList.Add(new IntelliPromptMemberListItem("Reliability",        result, "BACNET_RELIABILITY <b>Network_Device_Interface_Struct.Reliability</b><br/><span style='color: Green'>Get remote device reliability information.</span>", "Reliability", ""));
										break;
                                        
                                    // Reached for DEV[n].BI[n], where slot 1 carries the inner
                                    // object name; each inner name has its own list of members.
                                    case "BI": // Network_BI_Interface_Struct
                                        mList.Add(new IntelliPromptMemberListItem("Present_Value",      result, "<span style='color: Blue'>bool</span> <b>Network_BI_Interface_Struct.Present_Value</b><br/><span style='color: Green'>Get present value of remote Binary Input object.</span>", "Present_Value", ""));
                                        mList.Add(new IntelliPromptMemberListItem("Status_Flag",        result, "<span style='color: Blue'>uint8_t</span> <b>Network_BI_Interface_Struct.Status_Flag</b><br/><span style='color: Green'>Get status flags of remote Binary Input object.</span>", "Status_Flag", ""));
                                        mList.Add(new IntelliPromptMemberListItem("Reliability",        result, "BACNET_RELIABILITY <b>Network_BI_Interface_Struct.Reliability</b><br/><span style='color: Green'>Get reliability of remote Binary Input object.</span>", "Reliability", ""));
                                        mList.Add(new IntelliPromptMemberListItem("Resistance",         result, "<span style='color: Blue'>uint16_t</span> <b>Network_BI_Interface_Struct.Resistance</b><br/><span style='color: Green'>Get resistance of remote Parametric Input (special feature of TORBENIA).</span>", "Resistance", ""));
                                        break;
                                    case "BO": // Network_BO_Interface_Struct
                                        mList.Add(new IntelliPromptMemberListItem("Present_Value",      result, "<span style='color: Blue'>bool</span> <b>Network_BO_Interface_Struct.Present_Value</b><br/><span style='color: Green'>Get present value of remote Binary Output object.</span>", "Present_Value", ""));
                                        mList.Add(new IntelliPromptMemberListItem("Status_Flag",        result, "<span style='color: Blue'>uint8_t</span> <b>Network_BO_Interface_Struct.Status_Flag</b><br/><span style='color: Green'>Get status flags of remote Binary Output object.</span>", "Status_Flag", ""));
                                        mList.Add(new IntelliPromptMemberListItem("Reliability",        result, "BACNET_RELIABILITY <b>Network_BO_Interface_Struct.Reliability</b><br/><span style='color: Green'>Get reliability of remote Binary Output object.</span>", "Reliability", ""));
                                        mList.Add(new IntelliPromptMemberListItem("Error_Status",       result, "<span style='color: Blue'>uint8_t</span> <b>Network_BO_Interface_Struct.Error_Status</b><br/><span style='color: Green'>Get error status of MPBus actuator (special feature of TORBENIA).</span>", "Error_Status", ""));
                                        mList.Add(new IntelliPromptMemberListItem("Position",           result, "<span style='color: Blue'>uint8_t</span> <b>Network_BO_Interface_Struct.Position</b><br/><span style='color: Green'>Get flap position (0-100%) of MPBus actuator (special feature of TORBENIA).</span>", "Position", ""));
                                        break;
                                    case "AV": // Network_AV_Interface_Struct
                                        mList.Add(new IntelliPromptMemberListItem("Present_Value",      result, "<span style='color: Blue'>float</span> <b>Network_AV_Interface_Struct.Present_Value</b><br/><span style='color: Green'>Get present value of remote Analog Value object.</span>", "Present_Value", ""));
                                        mList.Add(new IntelliPromptMemberListItem("Status_Flag",        result, "<span style='color: Blue'>uint8_t</span> <b>Network_AV_Interface_Struct.Status_Flag</b><br/><span style='color: Green'>Get status flags of remote Analog Value object.</span>", "Status_Flag", ""));
                                        mList.Add(new IntelliPromptMemberListItem("Reliability",        result, "BACNET_RELIABILITY <b>Network_AV_Interface_Struct.Reliability</b><br/><span style='color: Green'>Get reliability of remote Analog Value object.</span>", "Reliability", ""));                                       
                                        break;
                                    case "BV": // Network_BV_Interface_Struct
                                        mList.Add(new IntelliPromptMemberListItem("Present_Value",      result, "<span style='color: Blue'>bool</span> <b>Network_BV_Interface_Struct.Present_Value</b><br/><span style='color: Green'>Get present value of remote Binary Value object.</span>", "Present_Value", ""));
                                        mList.Add(new IntelliPromptMemberListItem("Status_Flag",        result, "<span style='color: Blue'>uint8_t</span> <b>Network_BV_Interface_Struct.Status_Flag</b><br/><span style='color: Green'>Get status flags of remote Binary Value object.</span>", "Status_Flag", ""));
                                        mList.Add(new IntelliPromptMemberListItem("Reliability",        result, "BACNET_RELIABILITY <b>Network_BV_Interface_Struct.Reliability</b><br/><span style='color: Green'>Get reliability of remote Binary Value object.</span>", "Reliability", ""));
                                        break;
                                    case "IV": // Network_IV_Interface_Struct
                                        mList.Add(new IntelliPromptMemberListItem("Present_Value",      result, "<span style='color: Blue'>int32_t</span> <b>Network_IV_Interface_Struct.Present_Value</b><br/><span style='color: Green'>Get present value of remote Integer Value object.</span>", "Present_Value", ""));
                                        mList.Add(new IntelliPromptMemberListItem("Status_Flag",        result, "<span style='color: Blue'>uint8_t</span> <b>Network_IV_Interface_Struct.Status_Flag</b><br/><span style='color: Green'>Get status flags of remote Integer Value object.</span>", "Status_Flag", ""));
                                        mList.Add(new IntelliPromptMemberListItem("Reliability",        result, "BACNET_RELIABILITY <b>Network_IV_Interface_Struct.Reliability</b><br/><span style='color: Green'>Get reliability of remote Integer Value object.</span>", "Reliability", ""));
										break;

				                    default: break;
								}
			                    break;
							case "THIS": // Device_Interface_Struct
								// THIS only offers members when it was the very first token read
								// backward, that is, with no index in between.
								if (i == 0)
								{
									mList.Add(new IntelliPromptMemberListItem("Service_Mode",       result, "<span style='color: Blue'>bool</span> <b>Device_Interface_Struct.Service_Mode</b><br/><span style='color: Green'>Get information about device service mode on.</span>", "Service_Mode", ""));
									mList.Add(new IntelliPromptMemberListItem("Status",             result, "BACNET_DEVICE_STATUS <b>Device_Interface_Struct.Status</b><br/><span style='color: Green'>Get device status information.</span>", "Status", ""));
									mList.Add(new IntelliPromptMemberListItem("Alarm",              result, "<span style='color: Blue'>bool</span> <b>Device_Interface_Struct.Alarm</b><br/><span style='color: Green'>Get device local alarm state.</span>", "Alarm", ""));
									mList.Add(new IntelliPromptMemberListItem("Net_Alarm",          result, "<span style='color: Blue'>bool</span> <b>Device_Interface_Struct.Net_Alarm</b><br/><span style='color: Green'>Get remote alarm information (readed from broadcasted alarm events).</span>", "Net_Alarm", ""));
									mList.Add(new IntelliPromptMemberListItem("Set_Alarm",          result, "<span style='color: Blue'>bool</span> <b>Device_Interface_Struct.Set_Alarm</b><br/><span style='color: Green'>Set device alarm state.</span>", "Set_Alarm", ""));
									mList.Add(new IntelliPromptMemberListItem("Fail",               result, "<span style='color: Blue'>bool</span> <b>Device_Interface_Struct.Fail</b><br/><span style='color: Green'>Get device local fail state.</span>", "Fail", ""));
									mList.Add(new IntelliPromptMemberListItem("Net_Fail",           result, "<span style='color: Blue'>bool</span> <b>Device_Interface_Struct.Net_Fail</b><br/><span style='color: Green'>Get remote fail information (readed from broadcasted events).</span>", "Net_Fail", ""));
									mList.Add(new IntelliPromptMemberListItem("Set_Fail",           result, "<span style='color: Blue'>bool</span> <b>Device_Interface_Struct.Set_Fail</b><br/><span style='color: Green'>Set device fail state.</span>", "Set_Fail", ""));
									mList.Add(new IntelliPromptMemberListItem("Flaps_Lock",         result, "<span style='color: Blue'>bool</span> <b>Device_Interface_Struct.Flaps_Lock</b><br/><span style='color: Green'>Get device flaps lock state.</span>", "Flaps_Lock", ""));
									mList.Add(new IntelliPromptMemberListItem("Backup_Power",       result, "<span style='color: Blue'>bool</span> <b>Device_Interface_Struct.Backup_Power</b><br/><span style='color: Green'>Get information about device backup power.</span>", "Backup_Power", ""));
									mList.Add(new IntelliPromptMemberListItem("Acu_State",          result, "DEV_ACU_STATE <b>Device_Interface_Struct.Acu_State</b><br/><span style='color: Green'>Get accumulator state.</span>", "Acu_State", ""));
									mList.Add(new IntelliPromptMemberListItem("Acu_Current",        result, "<span style='color: Blue'>float</span> <b>Device_Interface_Struct.Acu_Current</b><br/><span style='color: Green'>Get accumulator current in ampers.</span>", "Acu_Current", ""));
									mList.Add(new IntelliPromptMemberListItem("Acu_Voltage",        result, "<span style='color: Blue'>float</span> <b>Device_Interface_Struct.Acu_Voltage</b><br/><span style='color: Green'>Get accumulator voltage.</span>", "Acu_Voltage", ""));
									mList.Add(new IntelliPromptMemberListItem("Ring_Fail",          result, "<span style='color: Blue'>bool</span> <b>Device_Interface_Struct.Ring_Fail</b><br/><span style='color: Green'>Get information about communication ring problem.</span>", "Ring_Fail", ""));
									mList.Add(new IntelliPromptMemberListItem("Ring_Receive",       result, "DEV_RING_RECEIVE <b>Device_Interface_Struct.Ring_Receive</b><br/><span style='color: Green'>Get ring receive side information.</span>", "Ring_Receive", ""));
									mList.Add(new IntelliPromptMemberListItem("Reset_Button",       result, "<span style='color: Blue'>bool</span> <b>Device_Interface_Struct.Reset_Button</b><br/><span style='color: Green'>Get reset button press information.</span>", "Reset_Button", ""));
								}			
								break;
							case "BI": // BI_Interface_Struct
								// i equal to 4 means exactly the OBJ[n] form with no DEV prefix;
								// the same names reached through a DEV prefix end with i at 9 and
								// are handled in the DEV branch instead.
								if (i == 4)
								{
									mList.Add(new IntelliPromptMemberListItem("Present_Value",      result, "<span style='color: Blue'>bool</span> <b>BI_Interface_Struct.Present_Value</b><br/><span style='color: Green'>Get present value of Binary Input object.</span>", "Present_Value", ""));
									mList.Add(new IntelliPromptMemberListItem("Status_Flag",        result, "<span style='color: Blue'>uint8_t</span> <b>BI_Interface_Struct.Status_Flag</b><br/><span style='color: Green'>Get status flags of Binary Input object.</span>", "Status_Flag", ""));
									mList.Add(new IntelliPromptMemberListItem("Reliability",        result, "BACNET_RELIABILITY <b>BI_Interface_Struct.Reliability</b><br/><span style='color: Green'>Get reliability of Binary Input object.</span>", "Reliability", ""));
									mList.Add(new IntelliPromptMemberListItem("Resistance",         result, "<span style='color: Blue'>uint16_t</span> <b>BI_Interface_Struct.Resistance</b><br/><span style='color: Green'>Get resistance of Parametric Input (special feature of TORBENIA).</span>", "Resistance", ""));
								}		
								break;
							case "BO": // BO_Interface_Struct
								if (i == 4)
								{
									mList.Add(new IntelliPromptMemberListItem("Present_Value",      result, "<span style='color: Blue'>bool</span> <b>BO_Interface_Struct.Present_Value</b><br/><span style='color: Green'>Get present value of Binary Output object.</span>", "Present_Value", ""));
									mList.Add(new IntelliPromptMemberListItem("Set_Value",          result, "<span style='color: Blue'>bool</span> <b>BO_Interface_Struct.Set_Value</b><br/><span style='color: Green'>Set Value on priority 16 to Binary Output object.</span>", "Set_Value", ""));
									mList.Add(new IntelliPromptMemberListItem("Status_Flag",        result, "<span style='color: Blue'>uint8_t</span> <b>BO_Interface_Struct.Status_Flag</b><br/><span style='color: Green'>Get status flags of Binary Output object.</span>", "Status_Flag", ""));
									mList.Add(new IntelliPromptMemberListItem("Reliability",        result, "BACNET_RELIABILITY <b>BI_Interface_Struct.Reliability</b><br/><span style='color: Green'>Get reliability of Binary Output object.</span>", "Reliability", ""));
									mList.Add(new IntelliPromptMemberListItem("Error_Status",       result, "<span style='color: Blue'>uint8_t</span> <b>BO_Interface_Struct.Error_Status</b><br/><span style='color: Green'>Get Error Status of MPBus actuator (special feature of TORBENIA).</span>", "Error_Status", ""));
									mList.Add(new IntelliPromptMemberListItem("Position",           result, "<span style='color: Blue'>uint8_t</span> <b>BO_Interface_Struct.Position</b><br/><span style='color: Green'>Get flap position (0-100%) of MPBus actuator (special feature of TORBENIA).</span>", "Position", ""));
									mList.Add(new IntelliPromptMemberListItem("Error_Clear",        result, "<span style='color: Blue'>bool</span> <b>BO_Interface_Struct.Error_Clear</b><br/><span style='color: Green'>Clear error of MPBus actuator (special feature of TORBENIA).</span>", "Error_Clear", ""));
									mList.Add(new IntelliPromptMemberListItem("Test_Command",       result, "<span style='color: Blue'>uint8_t</span> <b>BO_Interface_Struct.Test_Command</b><br/><span style='color: Green'>Set Test Command of MPBus actuator (special feature of TORBENIA).</span>", "Test_Command", ""));
								}		
								break;
							case "AV": // AV_Interface_Struct
								if (i == 4)
								{
									mList.Add(new IntelliPromptMemberListItem("Present_Value",      result, "<span style='color: Blue'>float</span> <b>AV_Interface_Struct.Present_Value</b><br/><span style='color: Green'>Get present value of Analog Value object.</span>", "Present_Value", ""));
									mList.Add(new IntelliPromptMemberListItem("Set_Value",          result, "<span style='color: Blue'>float</span> <b>AV_Interface_Struct.Set_Value</b><br/><span style='color: Green'>Set value on priority 16 to Analog Value object.</span>", "Set_Value", ""));
									mList.Add(new IntelliPromptMemberListItem("Status_Flag",        result, "<span style='color: Blue'>uint8_t</span> <b>AV_Interface_Struct.Status_Flag</b><br/><span style='color: Green'>Get or set status flags of Analog Value object.</span>", "Status_Flag", ""));
									mList.Add(new IntelliPromptMemberListItem("Reliability",        result, "BACNET_RELIABILITY <b>AV_Interface_Struct.Set_Reliability</b><br/><span style='color: Green'>Get or set reliability of Analog Value object.</span>", "Reliability", ""));
								}		
								break;
							case "BV": // BV_Interface_Struct
								if (i == 4)
								{
									mList.Add(new IntelliPromptMemberListItem("Present_Value",      result, "<span style='color: Blue'>bool</span> <b>BV_Interface_Struct.Present_Value</b><br/><span style='color: Green'>Get present value of Binary Value object.</span>", "Present_Value", ""));
									mList.Add(new IntelliPromptMemberListItem("Set_Value",          result, "<span style='color: Blue'>bool</span> <b>BV_Interface_Struct.Set_Value</b><br/><span style='color: Green'>Set value on priority 16 to Binary Value object.</span>", "Set_Value", ""));
									mList.Add(new IntelliPromptMemberListItem("Status_Flag",        result, "<span style='color: Blue'>uint8_t</span> <b>BV_Interface_Struct.Status_Flag</b><br/><span style='color: Green'>Get or set status flags of Binary Value object.</span>", "Status_Flag", ""));
									mList.Add(new IntelliPromptMemberListItem("Reliability",        result, "BACNET_RELIABILITY <b>BV_Interface_Struct.Set_Reliability</b><br/><span style='color: Green'>Get or set reliability of Binary Value object.</span>", "Reliability", ""));
								}		
								break;
							case "IV": // IV_Interface_Struct
								if (i == 4)
								{
									mList.Add(new IntelliPromptMemberListItem("Present_Value",      result, "<span style='color: Blue'>int32_t</span> <b>IV_Interface_Struct.Present_Value</b><br/><span style='color: Green'>Get present value of Integer Value object.</span>", "Present_Value", ""));
									mList.Add(new IntelliPromptMemberListItem("Set_Value",          result, "<span style='color: Blue'>int32_t</span> <b>IV_Interface_Struct.Set_Value</b><br/><span style='color: Green'>Set value on priority 16 to Integer Value object.</span>", "Set_Value", ""));
									mList.Add(new IntelliPromptMemberListItem("Status_Flag",        result, "<span style='color: Blue'>uint8_t</span> <b>IV_Interface_Struct.Status_Flag</b><br/><span style='color: Green'>Get or set status flags of Integer Value object.</span>", "Status_Flag", ""));
									mList.Add(new IntelliPromptMemberListItem("Reliability",        result, "BACNET_RELIABILITY <b>IV_Interface_Struct.Set_Reliability</b><br/><span style='color: Green'>Get or set reliability of Integer Value object.</span>", "Reliability", ""));
								}		
								break;

			                default: break;
						}                        

						// Showing only a non-empty list keeps an unmatched context from opening an
						// empty pop-up.
						if (mList.Count > 0)
							mList.Show();
					}
					break;
				case "ParameterInfoTrigger":
					{
						// Info is cleared up front so that an early return below leaves no stale
						// parameter text behind.
						syntaxEditor.IntelliPrompt.ParameterInfo.Info.Clear();

                        IToken t = null;
                        // Same starting point as the member-list scan, but only one token is read
                        // backward and its key must be the function token kind.
                        TokenStream ts2 = syntaxEditor.Document.GetTokenStream(syntaxEditor.Document.Tokens.IndexOf(syntaxEditor.SelectedView.Selection.EndOffset - 1));
                        t = ts2.ReadReverse();
                        if (t.Key != "PLCFuncToken") return;
                        string Tmp = syntaxEditor.Document.GetTokenText(t);

                        // Timer_Set is the only function name handled; any other name leaves Info
                        // empty and shows nothing.
                        switch (Tmp)
                        {
                            case "Timer_Set":
                                {
                                    string strMethod = "void Control.Invalidate(<b>System.Drawing.Rectangle rc</b>, bool invalidateChildren)<br/>";
									// The current parameter index picks which parameter's
									// description is appended, mirroring the text built in the
									// parameter-index handler further down.
									if (syntaxEditor.IntelliPrompt.ParameterInfo.ParameterIndex == 0)
										strMethod += "<b>rc:</b> A System.Drawing.Rectangle object that represents the region to invalidate.";
									else
										strMethod += "<b>invalidateChildren:</b> Cos tam coś tam.";
									syntaxEditor.IntelliPrompt.ParameterInfo.Info.Add(strMethod);
                                    syntaxEditor.IntelliPrompt.ParameterInfo.Info.Add(strMethod);
                                    // The pop-up is anchored at an offset 10 characters before the
                                    // caret end.
                                    syntaxEditor.IntelliPrompt.ParameterInfo.Show(syntaxEditor.SelectedView.Selection.EndOffset - 10);
                                }
                                break;
						}
					}
					break;
				case "AutoReplaceTrigger":
					{
						// Uses the same shared member list as the member-list trigger, so it is
						// reset and cleared the same way before the single item is added.
						IntelliPromptMemberList mList = syntaxEditor.IntelliPrompt.MemberList;

						mList.ResetAllowedCharacters();
						mList.ImageList = SyntaxEditor.ReflectionImageList;
                        int result = 19;

						mList.Clear();

						// The item's fourth argument, "DEVICE[", differs from its label by the
						// trailing bracket.
						mList.Add(new IntelliPromptMemberListItem("DEVICE", result, "Remote Device.", "DEVICE[", ""));
						mList.Show();
					}
					break;
            }
		}

		/// <summary>
		/// Sets the text to collapse the specified node as.
		/// </summary>
		/// <param name="node">The OutliningNode to set the CollapsedText for.</param>
		/// <remarks>Inheritors are expected to set the node's CollapsedText property.</remarks>
		public override void SetOutliningNodeCollapsedText(OutliningNode node) 
		{
			// The token index comes from the node's start offset, which for these nodes is the
			// brace or comment-start token that opened it.
			TokenCollection tokens = node.Document.Tokens;
			//Search for the first token, which should be the start of the multi-line comment or the open brace
			int tokenIndex = tokens.IndexOf(node.StartOffset);
			switch (tokens[tokenIndex].Key) {
				case "MultiLineCommentStartToken":
					node.CollapsedText = "/**/";
					break;
			}
		}

		/// <summary>
		/// Called when the ParameterInfo.ParameterIndex property of the SyntaxEditor's IntelliPrompt object is changed.
		/// </summary>
		/// <param name="syntaxEditor">The source SyntaxEditor control.</param>
		/// <param name="e">An EventArgs that contains available event data.</param>
		protected override void OnSyntaxEditorIntelliPromptParameterInfoParameterIndexChanged(SyntaxEditor syntaxEditor, EventArgs e) 
		{
            // This runs whenever the highlighted parameter changes. It appends text for the new
            // index to Info after clearing it first.
            string strMethod = "void Control.Invalidate(<b>System.Drawing.Rectangle rc</b>, bool invalidateChildren)<br/>";
			// The text does not depend on which function opened the pop-up; it matches the
			// Timer_Set branch of the trigger handler, so both places must change together.
			if (syntaxEditor.IntelliPrompt.ParameterInfo.ParameterIndex == 0)
				strMethod += "<b>rc:</b> A System.Drawing.Rectangle object that represents the region to invalidate.";
			else
				strMethod += "<b>invalidateChildren:</b> Cos tam coś tam.";
			// Clearing before adding leaves exactly one entry for the newly highlighted parameter.
			syntaxEditor.IntelliPrompt.ParameterInfo.Info.Clear();
			syntaxEditor.IntelliPrompt.ParameterInfo.Info.Add(strMethod);
		}


		/// <summary>
		/// When overridden in a derived class, completes the word the caret is currently located on.
		/// </summary>
		/// <returns>true if the word was completed; otherwise, false.</returns>
		/// <remarks>The FindPrecedingWord method can be used to easily find the word to complete.</remarks>
		public override bool IntelliPromptCompleteWord(SyntaxEditor syntaxEditor) 
		{
			// Shares the editor's member list with the trigger handler, so the list is reset and
			// cleared before the items are added.
			IntelliPromptMemberList mList = syntaxEditor.IntelliPrompt.MemberList;

			mList.ResetAllowedCharacters();
			mList.ImageList = SyntaxEditor.ReflectionImageList;
			int result = 19;

			mList.Clear();

            // The preceding word is not read; the same two device members are offered wherever
            // completion is requested.
            mList.Add(new IntelliPromptMemberListItem("Service_Mode", result, "<span style='color: Blue'>bool</span> <b>Device_Interface_Struct.Service_Mode</b><br/><span style='color: Green'>Get information about device service mode on.</span>", "Service_Mode", ""));
            mList.Add(new IntelliPromptMemberListItem("Status", result, "BACNET_DEVICE_STATUS <b>Device_Interface_Struct.Status</b><br/><span style='color: Green'>Get device status information.</span>", "Status", ""));
			mList.Show();

			// The list is already shown before the base method runs, and the return value comes
			// entirely from the base implementation.
			return base.IntelliPromptCompleteWord(syntaxEditor);
		}

		/// <summary>
		/// When overridden in a derived class, gets whether IntelliPrompt member list support is available.
		/// </summary>
		/// <value>
		/// <c>true</c> if IntelliPrompt member list support is available; otherwise, <c>false</c>.
		/// </value>
		public override bool IntelliPromptMemberListSupported {
			// Returning true tells the editor this language provides member-list pop-ups, which
			// the trigger handler and IntelliPromptCompleteWord fill.
			get {
				return true;
			}
		}

		/// <summary>
		/// When overridden in a derived class, gets whether IntelliPrompt quick info support is provided.
		/// </summary>
		/// <value>
		/// <c>true</c> if IntelliPrompt quick info support is available; otherwise, <c>false</c>.
		/// </value>
		public override bool IntelliPromptQuickInfoSupported {
			// Reports quick info as supported.
			get {
				return true;
			}
		}
	}
}
