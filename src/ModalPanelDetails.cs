/*
 * Carries the text, button callbacks and optional image for one pop-up.
 */
using UnityEngine;
using UnityEngine.Events;

public class ModalPanelDetails 
{
	public string question;
	public UnityAction confirmAction;
	public UnityAction cancelAction;
	public Sprite sprite ;
	public Vector2 spriteSize ;
}
