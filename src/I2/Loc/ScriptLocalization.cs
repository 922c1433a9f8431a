/*
 * Gives each of a fixed set of translation keys its own read-only static string property, so
 * callers can write ScriptLocalization.Drog_Description instead of passing the literal "Drog
 * Description" to LocalizationManager.GetTranslation. Each getter passes one hard-coded key to
 * that call and returns its result directly, with no caching, formatting or fallback of its own.
 * The class has no fields, so the only shared state is whatever LocalizationManager keeps, and
 * this code needs no order of calls. Most names here come in pairs of keys, one ending in "
 * Description" and one in " LOL".
 */
namespace I2.Loc
{
/// <summary>
/// The class is static and its properties have getters only, so it cannot be instantiated and none
/// of its values can be set. To add a term, add a property whose key string matches the term
/// exactly, including spaces and case.
/// </summary>
public static class ScriptLocalization
{
	
	/// <summary>
	/// The property name is the key with each space turned into an underscore, so "Argona
	/// Description" becomes Argona_Description. Only the string literal decides what is looked up.
	/// Renaming the property leaves the lookup unchanged, while a typo in the literal asks for a
	/// different key.
	/// </summary>
	public static string Argona_Description { get{ return LocalizationManager.GetTranslation ("Argona Description"); } }
	/// <summary>
	/// Each read makes a new GetTranslation call, so the value comes from whatever the manager
	/// returns at the moment of the read. A caller that stores the returned string keeps that text
	/// even if a later read would return something else.
	/// </summary>
	public static string Argona_LOL { get{ return LocalizationManager.GetTranslation ("Argona LOL"); } }
	public static string Blai_Description { get{ return LocalizationManager.GetTranslation ("Blai Description"); } }
	public static string Blai_LOL { get{ return LocalizationManager.GetTranslation ("Blai LOL"); } }
	public static string Conclave_Description { get{ return LocalizationManager.GetTranslation ("Conclave Description"); } }
	public static string Conclave_LOL { get{ return LocalizationManager.GetTranslation ("Conclave LOL"); } }
	public static string Cuzum_Description { get{ return LocalizationManager.GetTranslation ("Cuzum Description"); } }
	public static string Cuzum_LOL { get{ return LocalizationManager.GetTranslation ("Cuzum LOL"); } }
	public static string Dathst_Description { get{ return LocalizationManager.GetTranslation ("Dathst Description"); } }
	public static string Dathst_LOL { get{ return LocalizationManager.GetTranslation ("Dathst LOL"); } }
	public static string Dilain_Description { get{ return LocalizationManager.GetTranslation ("Dilain Description"); } }
	public static string Dilain_LOL { get{ return LocalizationManager.GetTranslation ("Dilain LOL"); } }
	public static string Drog_Description { get{ return LocalizationManager.GetTranslation ("Drog Description"); } }
	public static string Drog_LOL { get{ return LocalizationManager.GetTranslation ("Drog LOL"); } }
	public static string Ebutan_Description { get{ return LocalizationManager.GetTranslation ("Ebutan Description"); } }
	public static string Ebutan_LOL { get{ return LocalizationManager.GetTranslation ("Ebutan LOL"); } }
	public static string Etoan_Description { get{ return LocalizationManager.GetTranslation ("Etoan Description"); } }
	public static string Etoan_LOL { get{ return LocalizationManager.GetTranslation ("Etoan LOL"); } }
	public static string Fiznik_Description { get{ return LocalizationManager.GetTranslation ("Fiznik Description"); } }
	public static string Fiznik_LOL { get{ return LocalizationManager.GetTranslation ("Fiznik LOL"); } }
	public static string Galrin_Description { get{ return LocalizationManager.GetTranslation ("Galrin Description"); } }
	public static string Galrin_LOL { get{ return LocalizationManager.GetTranslation ("Galrin LOL"); } }
	public static string Groupa_Description { get{ return LocalizationManager.GetTranslation ("Groupa Description"); } }
	public static string Groupa_LOL { get{ return LocalizationManager.GetTranslation ("Groupa LOL"); } }
	public static string Groze_Description { get{ return LocalizationManager.GetTranslation ("Groze Description"); } }
	public static string Groze_LOL { get{ return LocalizationManager.GetTranslation ("Groze LOL"); } }
	/// <summary>
	/// The colon is part of the key. "Invaders Captured:" maps to Invaders_Captured_ because the
	/// colon is also replaced by an underscore, since an identifier cannot contain it. Removing the
	/// colon from the literal would look up a different key.
	/// </summary>
	public static string Invaders_Captured_ { get{ return LocalizationManager.GetTranslation ("Invaders Captured:"); } }
	public static string Ix_Description { get{ return LocalizationManager.GetTranslation ("Ix Description"); } }
	public static string Ix_LOL { get{ return LocalizationManager.GetTranslation ("Ix LOL"); } }
	public static string Jaalin_Description { get{ return LocalizationManager.GetTranslation ("Jaalin Description"); } }
	public static string Jaalin_LOL { get{ return LocalizationManager.GetTranslation ("Jaalin LOL"); } }
	public static string Jielf_Description { get{ return LocalizationManager.GetTranslation ("Jielf Description"); } }
	public static string Jielf_LOL { get{ return LocalizationManager.GetTranslation ("Jielf LOL"); } }
	public static string Kiliji_Description { get{ return LocalizationManager.GetTranslation ("Kiliji Description"); } }
	public static string Kiliji_LOL { get{ return LocalizationManager.GetTranslation ("Kiliji LOL"); } }
	/// <summary>
	/// Larva stands alone, with no Description or LOL partner, and its key equals the property name
	/// because the name has no space.
	/// </summary>
	public static string Larva { get{ return LocalizationManager.GetTranslation ("Larva"); } }
	public static string Larvos_Description { get{ return LocalizationManager.GetTranslation ("Larvos Description"); } }
	public static string Larvos_LOL { get{ return LocalizationManager.GetTranslation ("Larvos LOL"); } }
	public static string Legia_Description { get{ return LocalizationManager.GetTranslation ("Legia Description"); } }
	public static string Legia_LOL { get{ return LocalizationManager.GetTranslation ("Legia LOL"); } }
	/// <summary>
	/// Like Larva, Lepidoptera is a single key without paired Description and LOL entries.
	/// </summary>
	public static string Lepidoptera { get{ return LocalizationManager.GetTranslation ("Lepidoptera"); } }
	public static string Lipofid_Description { get{ return LocalizationManager.GetTranslation ("Lipofid Description"); } }
	public static string Lipofid_LOL { get{ return LocalizationManager.GetTranslation ("Lipofid LOL"); } }
	public static string Lopun_Description { get{ return LocalizationManager.GetTranslation ("Lopun Description"); } }
	public static string Lopun_LOL { get{ return LocalizationManager.GetTranslation ("Lopun LOL"); } }
	public static string Lumos_Description { get{ return LocalizationManager.GetTranslation ("Lumos Description"); } }
	public static string Lumos_LOL { get{ return LocalizationManager.GetTranslation ("Lumos LOL"); } }
	public static string Lunzir_Description { get{ return LocalizationManager.GetTranslation ("Lunzir Description"); } }
	public static string Lunzir_LOL { get{ return LocalizationManager.GetTranslation ("Lunzir LOL"); } }
	public static string Moudt_Description { get{ return LocalizationManager.GetTranslation ("Moudt Description"); } }
	public static string Moudt_LOL { get{ return LocalizationManager.GetTranslation ("Moudt LOL"); } }
	public static string Oothrun_Description { get{ return LocalizationManager.GetTranslation ("Oothrun Description"); } }
	public static string Oothrun_LOL { get{ return LocalizationManager.GetTranslation ("Oothrun LOL"); } }
	/// <summary>
	/// Entries run in alphabetical order of key. Two properties may pass the same key without any
	/// error, since only the property names must be unique.
	/// </summary>
	public static string Popula_Description { get{ return LocalizationManager.GetTranslation ("Popula Description"); } }
	public static string Popula_LOL { get{ return LocalizationManager.GetTranslation ("Popula LOL"); } }
	public static string Quarli_Description { get{ return LocalizationManager.GetTranslation ("Quarli Description"); } }
	public static string Quarli_LOL { get{ return LocalizationManager.GetTranslation ("Quarli LOL"); } }
	public static string Rewit_Description { get{ return LocalizationManager.GetTranslation ("Rewit Description"); } }
	public static string Rewit_LOL { get{ return LocalizationManager.GetTranslation ("Rewit LOL"); } }
	public static string Sortint_Description { get{ return LocalizationManager.GetTranslation ("Sortint Description"); } }
	public static string Sortint_LOL { get{ return LocalizationManager.GetTranslation ("Sortint LOL"); } }
	public static string Sparklin_Description { get{ return LocalizationManager.GetTranslation ("Sparklin Description"); } }
	public static string Sparklin_LOL { get{ return LocalizationManager.GetTranslation ("Sparklin LOL"); } }
	public static string Squilna_Description { get{ return LocalizationManager.GetTranslation ("Squilna Description"); } }
	public static string Squilna_LOL { get{ return LocalizationManager.GetTranslation ("Squilna LOL"); } }
	public static string Urviur_Description { get{ return LocalizationManager.GetTranslation ("Urviur Description"); } }
	public static string Urviur_LOL { get{ return LocalizationManager.GetTranslation ("Urviur LOL"); } }
	public static string Yudina_Description { get{ return LocalizationManager.GetTranslation ("Yudina Description"); } }
	public static string Yudina_LOL { get{ return LocalizationManager.GetTranslation ("Yudina LOL"); } }
	public static string Zugin_Description { get{ return LocalizationManager.GetTranslation ("Zugin Description"); } }
	public static string Zugin_LOL { get{ return LocalizationManager.GetTranslation ("Zugin LOL"); } }
	public static string Zutria_Description { get{ return LocalizationManager.GetTranslation ("Zutria Description"); } }
	/// <summary>
	/// Whatever GetTranslation returns, including for a key it does not hold, is handed back
	/// unchanged, because no getter here checks the result for null or empty.
	/// </summary>
	public static string Zutria_LOL { get{ return LocalizationManager.GetTranslation ("Zutria LOL"); } }
}
}
