/*
 * Reads a MusicXML score header: the optional work, movement number, movement title and
 * identification, plus part-list. part-list is read through ElmObj, which does not check whether
 * the element is there.
 */
using System.Xml.Linq;

namespace Component_MusicXml {
[ModelType( "group" )]
public class ScoreHeader
{
	public Identification Identification;
	public string MovementNumber;
	public string MovementTitle;
	public PartList PartList;
	public Work Work;

	public ScoreHeader( XElement root )
	{
		this.Work = root.ElmObjOpt( "work", e => new Work( e ) );
		this.MovementNumber = root.ElmStrOpt( "movement-number" );
		this.MovementTitle = root.ElmStrOpt( "movement-title" );
		this.Identification = root.ElmObjOpt( "identification", e => new Identification( e ) );
		this.PartList = root.ElmObj( "part-list", e => new PartList( e ) );
	}
}
}
