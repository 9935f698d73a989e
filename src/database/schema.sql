create table contact (contactid integer primary key, firstname text, lastname text, organization text, nickname text, fullname text, recordid integer, md5 text, image text);
create table contactnumber (contactid integer, number text, label text, localLabel text);
create table contactemail (contactid integer, email text, label text, localLabel text);
create table numberlabel (label text unique, locallabel text, sortorder integer);
create table emaillabel (label text unique, locallabel text, sortorder integer);
-- A contact's numbers and addresses go with it, so a contact stored again never shows old ones.
create trigger contact_delete after delete on contact
begin
  delete from contactnumber where contactid = old.contactid;
  delete from contactemail where contactid = old.contactid;
end;
insert into numberlabel (label, locallabel, sortorder) values
  ('_$!<Mobile>!$_', 'mobile', 1),
  ('_$!<iPhone>!$_', 'iPhone', 2),
  ('_$!<Home>!$_', 'home', 3),
  ('_$!<Work>!$_', 'work', 4),
  ('_$!<Main>!$_', 'main', 5),
  ('_$!<HomeFAX>!$_', 'home fax', 6),
  ('_$!<WorkFAX>!$_', 'work fax', 7),
  ('_$!<Pager>!$_', 'pager', 8),
  ('_$!<Other>!$_', 'other', 9);
insert into emaillabel (label, locallabel, sortorder) values
  ('_$!<Home>!$_', 'home', 1),
  ('_$!<Work>!$_', 'work', 2),
  ('_$!<Other>!$_', 'other', 3);
