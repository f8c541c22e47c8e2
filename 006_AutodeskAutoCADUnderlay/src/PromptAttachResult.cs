/*
 * Holds the result of an attach prompt. The parameterless constructor marks it cancelled and
 * leaves the underlay id at its default value, while the id constructor marks it OK and stores
 * that id.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;

namespace Autodesk.AutoCAD.Underlay
{
  public class PromptAttachResult
  {
    private PromptStatus m_status;

    private ObjectId m_underlayId;

    public PromptStatus Status
    {
      get
      {
        return m_status;
      }
    }

    public ObjectId UnderlayId
    {
      get
      {
        return m_underlayId;
      }
    }

    public PromptAttachResult()
    {
      m_status = PromptStatus.Cancel;
    }

    public PromptAttachResult(ObjectId id)
    {
      m_status = PromptStatus.OK;
      m_underlayId = id;
    }
  }
}
