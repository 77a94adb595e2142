CREATE TABLE Task (
    ID nvarchar(50) PRIMARY KEY,
    Name nvarchar(50),
    Contents nvarchar(4000),
    StartDate datetime,
    EndDate datetime
);
