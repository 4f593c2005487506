/*
 * An objective passed when a named int field or property of GameManager is at most a limit. The
 * JSON object gives "on", the member name, and "value", the limit. Status reads the member by
 * reflection on every call, and GetMessage has localized text only for "Damages" and "Waves".
 */
using System;

using System.Reflection;
using MiteRa.CommonTools.Localization;
using Boomlagoon.JSON;

public class MaxLevelObjective : LevelObjective
{
	string compareWith;
	int compareValue;

	public MaxLevelObjective(JSONValue v) : base(v) {
		// The bare-string form is rejected because "on" and "value" are required.
		if (v.Type != JSONValueType.Object) {
			throw new InvalidOperationException();
		}
		compareWith = v.Obj.GetString("on");
		compareValue = (int)v.Obj.GetNumber("value");
	}

	public override EndLevelCases Status (GameManager gameManager)
	{
		// GetMember with no binding flags finds only public members; the first match is used.
		MemberInfo[] mis = typeof(GameManager).GetMember(compareWith);
		if (mis.Length == 0) {
			// member name not found
			throw new InvalidOperationException();
		}

		MemberInfo mi = mis[0];
		int measuredValue;
		switch (mi.MemberType) {
		case MemberTypes.Field:
			FieldInfo fi = (FieldInfo)mi;
			if (fi.FieldType != typeof(int)) {
				// this member has an invalid type
				throw new InvalidOperationException();
			}
			measuredValue = (int)fi.GetValue(gameManager);
			break;
		case MemberTypes.Property:
			PropertyInfo pi = (PropertyInfo)mi;
			if (pi.PropertyType != typeof(int)) {
				// this member has an invalid type
				throw new InvalidOperationException();
			}
			measuredValue = (int)pi.GetValue(gameManager, null);
			break;
		default:
			// member is neither a field nor a property
			throw new InvalidOperationException();
		}

		// Equal counts as met: with a limit of 0 on Damages, 0 gives Completed and 1 gives Failed.
		return measuredValue <= compareValue ? EndLevelCases.Completed : EndLevelCases.Failed;
	}

	public override string GetMessage (GameManager gameManager)
	{
		switch (compareWith) {
		case "Damages":
			return L10n.GetText("obj_no_damage", null);
		case "Waves":
			return L10n.GetText("obj_no_sonar", null);
		default:
			return string.Empty;
		}
	}
}
