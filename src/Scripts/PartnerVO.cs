/*
 * Holds one partner entry read from JSON and starts downloading its image from imageURL as soon as
 * it is constructed; image is not filled in here.
 */
using LitJson;
using UnityEngine;

public class PartnerVO {

	JsonData data;

	public string id;
	public string body;
	public string title;
	public string url;
	public string imageURL;

	public WWW imageDownloader;
	public Texture2D image;

	public PartnerVO( JsonData data )
	{
		this.data = data;
		id = (string)data["id"];
		body = (string)data["body"];
		title = (string)data["title"];
		url = (string)data["url"];
		imageURL = (string)data["imageURL"];

		imageDownloader = new WWW(imageURL);
	} // Constructor

} // Class
