namespace BravoVel.Tutorial
{
	// Relative modules show in Index order; Absolute ones whenever their condition is met.
	public enum ModuleOrder { Relative, Absolute }

	// A Message popup has an OK button; a Choice popup offers Skip and OK.
	public enum ModuleType { Message, Choice }

	public enum ButtonType { Ok, Skip }
}
