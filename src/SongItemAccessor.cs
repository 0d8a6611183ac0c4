/*
 * The parts of one song item that SongItemsManager sets: its cover, its mark and its button.
 */
using UnityEngine;


public class SongItemAccessor : MonoBehaviour
{
	public ImageView CoverImage;
	public ImageView Mark;
	public Button Item;
}
