/*
 * Base command whose Execute and Undo do nothing until overridden.
 */
using UnityEngine;

public class KJCommand {
	public string name = "Untitled Command";

	public virtual void Execute() {

	}

	public virtual void Undo() {

	}
}
