/*
 * Holds one news item's body, title, link and image address, copied as strings from its JSON
 * object, which is also kept.
 */
using LitJson;

public class NewsVO {

	JsonData data;

	public string id;
	public string body;
	public string title;
	public string url;
	public string imageURL; 

	public NewsVO( JsonData data )
	{
		this.data = data;
		body = (string)data["body"];
		title = (string)data["title"];
		url = (string)data["url"];
		imageURL = (string)data["imageURL"];
	} // Constructor

} // Class
