/*
 * UploadDto describes an upload by type, file name, path, key and folder. BaseMessages is a
 * generic code, message and data reply whose Messages starts empty rather than null. UploadOutPut
 * returns only the type.
 */
using System;

public class UploadDto
{
    public UploadType Type { get; set; }
    public string FileName { get; set; }
    public string FilePath { get; set; }
    public string Key { get; set; }

    public string folderPath { get; set; }
}

public class BaseMessages
{
    public int Code { get; set; }
    public string Messages { get; set; } = "";
    public object Data { get; set; }
}

public class UploadOutPut
{
    public UploadType Type { get; set; }
}
