/*
 * Holds a fixed table of string pairs keyed by code, Russian first and English second. GetString
 * picks one of the pair according to the system language.
 */
using UnityEngine;

public class LanguageController
{
	public static Trans[] translations = new[]
	{
		new Trans("unity_failed", new[] {"Не удалось загрузить видео. Проверьте соединение с интернетом", "Failed to load the video. Check internet connection"}),
		new Trans("record_failed", new[] {"Не удалось определить голос", "Unable to determine the voice"}),

		new Trans("video", new[] {"Открыть новый элемент за просмотр рекламы?", "Open new element for viewing ads?"}),
		new Trans("yes", new[] {"Да", "Yes"}),

		new Trans("play_now", new[] {"ИГРАТЬ", "PLAY NOW"}),
		new Trans("more_games", new[] {"ДРУГИЕ ИГРЫ", "MORE GAMES"}),

		new Trans("share", new[] {"Напугай врага! В приложении", "Scare the enemy! In app"}),
		new Trans("app_name", new[] {"Оружие Камера 3D AR Симулятор", "Weapons Camera 3D AR Sim"}),

		new Trans("saved", new[] {"Сохранено", "Saved"}),
	};

	public class Trans
	{
		public string code;
		public string[] val;
		public Trans(string code, string[] val)
		{
			this.code = code;
			this.val = val;
		}
	}

	/// <summary>
	/// Scans for the first matching code. Russian systems get val[0], and any other language gets
	/// val[1]. An unknown code is returned unchanged, so GetString("missing") returns "missing".
	/// </summary>
	public static string GetString(string s)
	{
		for (int i = 0; i < translations.Length; ++i)
		{
			if (translations[i].code == s)
			{
				if (Application.systemLanguage == SystemLanguage.Russian)
				{
					return translations[i].val[0];
				}
				return translations[i].val[1];
			}
		}
		return s;
	}
}
