/*
 * Gives a book object a random loaded cover texture when the data manager broadcasts that loading
 * has finished, and plays a SoundManager clip as the gaze enters, exits or accepts it.
 */
using UnityEngine;
using System;

public class Book : MonoBehaviour
{
    public GameObject BookSpine;
    public GameObject BookFace;

    public int BookId; // Equals to index of BookDataManager.BookspineTextures

    void OnBookSpineTextureLoadComplete()
    {
        // Integer Random.Range excludes the upper bound, so BookId is an index from 0 to Count-1;
        // at least one texture must be loaded. Spine and face get the same texture.
        BookId = UnityEngine.Random.Range(0, BookDataManager.Instance.BookspineTextures.Count);
        BookSpine.GetComponent<Renderer>().material.mainTexture =  BookDataManager.Instance.BookspineTextures[BookId];
        BookFace.GetComponent<Renderer>().material.mainTexture =  BookDataManager.Instance.BookspineTextures[BookId];
    }

    void OnSightAccepted()
    {
        SoundManager.Instance.Play(SoundManager.Instance.AcceptSound);
    }

    void OnSightExit()
    {
        SoundManager.Instance.Play(SoundManager.Instance.ExitSound);
    }

    void OnSightEnter()
    {
        SoundManager.Instance.Play(SoundManager.Instance.EnterSound);
    }
}
