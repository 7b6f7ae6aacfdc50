/*
 * Animates a UILabel with scrambling text: every changeFrequency seconds one random slot of a
 * fixed-length, initially blank buffer gets a random character from possibleLetters.
 */
using UnityEngine;

public class RandomTextLabel : MonoBehaviour {
	public int length = 20;
	public float changeFrequency = 0.01f;
	public string possibleLetters = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789-=+:;|.,<>{}[]~`§±   ";

	internal string value;
	private UILabel label;

	private char[] characters;
	private float changeTime;

	// Use this for initialization
	void Start () {
		label = GetComponent<UILabel>();
		
		characters = new char[length];
		for (int i = 0; i < length; i++) characters[i] = ' ';

		value = new string(characters);

		// A random start offset staggers labels so they don't all change on the same frame.
		changeTime = changeFrequency * Random.value;

		if (label)
			label.text = value;
	}
	
	// Update is called once per frame
	void Update () {
		bool changed = false;

		changeTime -= Time.deltaTime;
		// Catches up on every elapsed interval: 0.05 s of frame time at 0.01 s frequency changes
		// about five characters in one frame.
		while (changeTime <= 0) {
			changeTime += changeFrequency;

			changed = true;

			characters[Random.Range(0, length)] = possibleLetters[Random.Range(0, possibleLetters.Length)];
			// A zero frequency would never lift changeTime above zero, so the loop stops after one
			// change per frame.
			if (changeFrequency == 0)
				break;
		}

		if (changed) {
			value = new string(characters);

			if (label)
				label.text = value;
		}
	}
}
